// Stand-in for the Unity engine's coroutine scheduler and yield instructions (WaitForSeconds, AsyncOperation ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        public virtual bool isDone => m_Done;
        internal void Finish() { m_Done = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_YieldFrame, m_EndOfFrame;
        internal double m_WaitStart;
        internal bool m_Finished;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public bool cancelled; }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static bool s_InEndOfFrame;

        internal static void Reset() { s_Running.Clear(); s_Invokes.Clear(); s_InEndOfFrame = false; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner is null ? "" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running)
                if (!c.m_Finished && ReferenceEquals(c.m_Owner, owner) && match(c)) c.m_Finished = true;
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        static void Advance(Coroutine c)
        {
            while (!c.m_Finished)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c.m_Finished = true; Debug.LogException(e); return; }
                if (c.m_Finished) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Finished = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_YieldFrame = Time.frameCount;
                c.m_EndOfFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                c.m_WaitStart = Time.s_Time;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitForSeconds w: return Time.s_Time - c.m_WaitStart >= w.m_Seconds - 1e-6;
                case WaitForEndOfFrame _: return false;
                case Coroutine other: return other.m_Finished;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > c.m_YieldFrame;
            }
        }

        internal static void RunFrame()
        {
            Coroutine[] snapshot = s_Running.ToArray();
            foreach (Coroutine c in snapshot)
                if (!c.m_Finished && !(c.m_Wait is WaitForEndOfFrame) && Ready(c)) Advance(c);
            InvokeEntry[] inv = s_Invokes.ToArray();
            foreach (InvokeEntry e in inv)
            {
                if (e.cancelled) continue;
                if (Object.IsNull(e.owner)) { e.cancelled = true; continue; }
                if (Time.s_Time + 1e-6 < e.due) continue;
                e.cancelled = true;
                var m = Messages.Find(e.owner.GetType(), e.name);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.cancelled = true; continue; }
                Messages.Call(e.owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static void RunEndOfFrame()
        {
            s_InEndOfFrame = true;
            foreach (Coroutine c in s_Running.ToArray())
                if (!c.m_Finished && c.m_Wait is WaitForEndOfFrame && Time.frameCount >= c.m_EndOfFrame) Advance(c);
            s_InEndOfFrame = false;
            s_Running.RemoveAll(c => c.m_Finished || Object.IsNull(c.m_Owner));
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.s_Time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.owner, owner)) e.cancelled = true;
        }
    }
}
