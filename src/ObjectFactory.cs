/*
 * Hands out GameObjects cloned from named templates through one MonoBehaviourObjectPool and takes
 * them back. pooledObject(string) resolves a name to a template and then defers to
 * pooledObject(GameObject). returnPooledObject reparents the object under the factory before
 * giving it to the pool, unless the object belongs to another pool.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefab pool: templates are looked up by name regardless of case, and returned objects are handed
/// out again before new clones are made.
/// </summary>
public class ObjectFactory : MonoBehaviour
{
	static ObjectFactory sharedInstance;
	public static ObjectFactory instance
	{
		get
		{
			// Falls back to a scene search when Awake has not yet run, and searches again on each
			// access while none is found.
			if (sharedInstance == null)
				sharedInstance = FindObjectOfType<ObjectFactory>();
			return sharedInstance;
		}
	}

	public List<GameObject> templates = new List<GameObject>();
	public GameObject targetRetical;
	public GameObject defaultExplosionTemplate;

	MonoBehaviourObjectPool pool = new MonoBehaviourObjectPool();

	void Awake()
	{
		if (sharedInstance == null)
			sharedInstance = this;
	}

	GameObject templateForKey(string key)
	{
		for (int i = 0; i < templates.Count; i++)
		{
			// Linear search over templates: the first one whose name matches wins, and null
			// entries are skipped.
			if (templates[i] != null && string.Equals(templates[i].name, key, System.StringComparison.OrdinalIgnoreCase))
				return templates[i];
		}
		return null;
	}

	public GameObject pooledObject(string key)
	{
		if (key == null)
			return null;
		GameObject template = templateForKey(key);
		if (template == null)
		{
			// An unknown name logs a warning and yields null rather than throwing.
			MDebug.LogWarning("[OBJECT FACTORY] no template for " + key);
			return null;
		}
		return pooledObject(template);
	}

	public GameObject pooledObject(GameObject template)
	{
		if (template == null)
			return null;
		return pool.nextObjectThatMatches(template);
	}

	public void returnPooledObject(GameObject pooled)
	{
		if (pooled == null)
			return;
		// Objects handed out by another pool go back to it.
		MonoBehaviourThatPools pooler = pooled.GetComponent<MonoBehaviourThatPools>();
		if (pooler != null && pooler.ownerPool != null && pooler.ownerPool != pool)
		{
			pooler.ownerPool.returnObject(pooled);
			return;
		}
		// Passing false keeps the object's local position, rotation and scale values while it
		// waits under the factory.
		pooled.transform.SetParent(transform, false);
		pool.returnObject(pooled);
	}

	public void returnPooledObjects(List<GameObject> pooledObjects)
	{
		for (int i = 0; i < pooledObjects.Count; i++)
			returnPooledObject(pooledObjects[i]);
	}
}
