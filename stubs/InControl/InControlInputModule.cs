// Stand-in for the InControl plug-in's UI input module: submit, cancel and move events from player actions to the selected object (pointer input is left to the host).
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InControlInputModule : BaseInputModule
    {
        public static bool externalNavigation;

        public PlayerAction SubmitAction;
        public PlayerAction CancelAction;
        public PlayerTwoAxisAction MoveAction;
        /// <summary>
        /// This flag is never read in this stub, so it has no effect; InControl's module uses it to
        /// decide whether mouse input is processed.
        /// </summary>
        public bool allowMouseInput = true;
        const float analogMoveThreshold = 0.5f, moveRepeatFirstDuration = 0.8f, moveRepeatDelayDuration = 0.1f;

        int processedFrame = -1;
        Vector2 lastMove;
        float nextMoveRepeatTime;

        public void ClearSelectionPublic()
        {
            var es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(null);
        }

        void Update() { Process(); }

        public override void Process()
        {
            if (processedFrame == Time.frameCount) return;
            processedFrame = Time.frameCount;
            var es = EventSystem.current;
            if (es == null || !es.sendNavigationEvents) return;
            if (!externalNavigation && SendMoveEvent(es)) return;
            GameObject selected = es.currentSelectedGameObject;
            if (selected == null) return;
            if (SubmitAction != null && SubmitAction.WasPressed)
                ExecuteEvents.Execute(selected, new BaseEventData(es), ExecuteEvents.submitHandler);
            if (CancelAction != null && CancelAction.WasPressed)
                ExecuteEvents.Execute(es.currentSelectedGameObject, new BaseEventData(es), ExecuteEvents.cancelHandler);
        }

        // A move goes out when the discrete direction changes, then repeats while it is held.
        bool SendMoveEvent(EventSystem es)
        {
            Vector2 v = MoveAction != null ? MoveAction.Vector : Vector2.zero;
            var move = new Vector2(Mathf.Abs(v.x) > analogMoveThreshold ? Mathf.Sign(v.x) : 0f, Mathf.Abs(v.y) > analogMoveThreshold ? Mathf.Sign(v.y) : 0f);
            float now = Time.realtimeSinceStartup;
            bool send = move != Vector2.zero && (move != lastMove || now >= nextMoveRepeatTime);
            if (send) nextMoveRepeatTime = now + (move != lastMove ? moveRepeatFirstDuration : moveRepeatDelayDuration);
            lastMove = move;
            if (!send || es.currentSelectedGameObject == null) return false;
            ExecuteEvents.Execute(es.currentSelectedGameObject, GetAxisEventData(move.x, move.y, 0.5f), ExecuteEvents.moveHandler);
            return true;
        }
    }
}
