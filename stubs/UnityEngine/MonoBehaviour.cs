// Stand-in for the Unity engine's MonoBehaviour and ScriptableObject: coroutines, Invoke, script base classes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)Messages.Call(this, m, value);
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => ReferenceEquals(c, routine));
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.m_MethodName == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Coroutines.AddInvoke(this, methodName, time);
        public void CancelInvoke() => Coroutines.CancelInvoke(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.NewInstance(type);
            so.m_Name = "";
            EngineLoop.AwakeScriptable(so);
            return so;
        }
    }
}
