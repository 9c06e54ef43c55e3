using UnityEngine;

// A placeholder in a layout that stands for a pooled prefab: on start it spawns the ObjectFactory prefab named by
// prefabKey inside itself, and returns it when disabled.
public class PrefabTemplate : MonoBehaviour
{
    public string prefabKey;
    GameObject spawned;

    void OnEnable()
    {
        if (spawned != null || string.IsNullOrEmpty(prefabKey) || ObjectFactory.instance == null) return;
        spawned = ObjectFactory.instance.pooledObject(prefabKey);
        if (spawned == null) return;
        spawned.transform.SetParent(transform, false);
        spawned.transform.localPosition = Vector3.zero;
        spawned.transform.localRotation = Quaternion.identity;
    }

    void OnDisable()
    {
        if (spawned == null) return;
        if (ObjectFactory.instance != null) ObjectFactory.instance.returnPooledObject(spawned);
        spawned = null;
    }
}
