// Stand-in for the Unity engine's ExecuteEvents: delivers an event to the enabled I...Handler components of a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var t = data as T;
            if (t == null) throw new System.ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            return t;
        }

        /// <summary>
        /// Only these entries exist here; Unity's ExecuteEvents also has functors for pointer enter
        /// and exit, drag begin and end, selection and scrolling.
        /// </summary>
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IMoveHandler> moveHandler = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static readonly EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);

        static bool ShouldSendTo(Component c)
        {
            var b = c as Behaviour;
            return b == null ? c != null : b != null && b.enabled && b.gameObject.activeInHierarchy;
        }

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var h in target.GetComponents<T>())
                if (ShouldSendTo(h as Component)) list.Add(h);
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (System.Exception e) { Debug.LogError(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }
}
