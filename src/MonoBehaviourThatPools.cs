using UnityEngine;

// Base of pooled objects: told when they leave and re-enter their pool, and able to hand themselves back.
public class MonoBehaviourThatPools : MonoBehaviour
{
    public const string killOnPoolingKey = "killonpooling";

    [System.NonSerialized]
    public MonoBehaviourObjectPool ownerPool;

    public virtual string poolKey()
    {
        return string.Empty;
    }

    public virtual void OnExitPool(MonoBehaviourObjectPool pool)
    {
    }

    public virtual void OnEnterPool(MonoBehaviourObjectPool pool)
    {
    }

    public void returnSelfToPool()
    {
        if (this == null) return;
        if (ownerPool != null)
        {
            ownerPool.returnObject(gameObject);
        }
        else if (ObjectFactory.instance != null)
        {
            ObjectFactory.instance.returnPooledObject(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
