/*
 * Tracks every clone it made together with its template and an in-use flag. nextObjectThatMatches
 * hands out a free clone or makes a new one. The return methods deactivate clones and notify their
 * MonoBehaviourThatPools components, then either keep or destroy the clones.
 */
using System.Collections.Generic;
using UnityEngine;

// A pool of clones per template: reuses returned clones, instantiates when none is free, and tells the clones'
// MonoBehaviourThatPools when they leave or re-enter it. A "killonpooling" object is destroyed instead of kept.
public class MonoBehaviourObjectPool
{
    class Entry
    {
        public GameObject template;
        public GameObject instance;
        public bool inUse;
    }

    readonly List<Entry> entries = new List<Entry>();

    public GameObject nextObjectThatMatches(GameObject template)
    {
        if (template == null) return null;
        Entry found = null;
        // Walks backwards, so entries whose clone was destroyed elsewhere can be removed during
        // the search. The newest free match wins.
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            Entry e = entries[i];
            if (e.instance == null)
            {
                entries.RemoveAt(i);
                continue;
            }
            if (!e.inUse && e.template == template)
            {
                found = e;
                break;
            }
        }
        if (found == null)
        {
            found = new Entry { template = template, instance = Object.Instantiate(template) };
            // The clone keeps the template's name instead of Unity's "(Clone)" suffix.
            found.instance.name = template.name;
            entries.Add(found);
        }
        found.inUse = true;
        found.instance.SetActive(true);
        // Every handout, new or reused, sets the owner pool and fires OnExitPool, including on
        // inactive children.
        foreach (MonoBehaviourThatPools p in found.instance.GetComponentsInChildren<MonoBehaviourThatPools>(true))
        {
            p.ownerPool = this;
            p.OnExitPool(this);
        }
        return found.instance;
    }

    public void returnObject(GameObject instance)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].instance == instance)
            {
                returnEntry(i);
                return;
            }
        }
        // An object the pool didn't make is only deactivated.
        if (instance != null) instance.SetActive(false);
    }

    public void returnAllObjects()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            // Returns in-use clones and prunes destroyed ones. Free clones are skipped, so they
            // don't get a second OnEnterPool.
            if (entries[i].inUse || entries[i].instance == null) returnEntry(i);
        }
    }

    public void returnInactiveObjects()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            Entry e = entries[i];
            // Also reclaims clones still marked in use that something else has deactivated.
            if (e.instance == null || (e.inUse && !e.instance.activeSelf)) returnEntry(i);
        }
    }

    void returnEntry(int index)
    {
        Entry e = entries[index];
        if (e.instance == null)
        {
            entries.RemoveAt(index);
            return;
        }
        e.instance.SetActive(false);
        bool kill = false;
        foreach (MonoBehaviourThatPools p in e.instance.GetComponentsInChildren<MonoBehaviourThatPools>(true))
        {
            if (p.poolKey() == MonoBehaviourThatPools.killOnPoolingKey) kill = true;
            // OnEnterPool fires only when an entry goes from in use to free, but the kill check
            // runs either way. Any component with the kill key gets the whole clone destroyed and
            // its entry dropped.
            if (e.inUse) p.OnEnterPool(this);
        }
        e.inUse = false;
        if (kill)
        {
            Object.Destroy(e.instance);
            entries.RemoveAt(index);
        }
    }
}
