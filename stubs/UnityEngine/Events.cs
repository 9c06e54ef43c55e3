// Stand-in for the Unity engine's UnityEngine.Events: UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<Delegate> listeners;

        protected void Add(Delegate d) { if (d != null) (listeners ?? (listeners = new List<Delegate>())).Add(d); }

        /// <summary>
        /// Unity also offers RemoveListener to drop one listener; this stub can only clear them
        /// all.
        /// </summary>
        public void RemoveAllListeners() { if (listeners != null) listeners.Clear(); }

        protected Delegate[] Snapshot() { return listeners == null ? new Delegate[0] : listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
