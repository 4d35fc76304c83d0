// Stand-in for the Unity engine (not Unity's code): the host's pointer on UI objects, as an input
// module would send it, over frames: Tap presses the pointer on an object and releases it in the
// next frame; Drag presses, moves it over a few frames and releases it. The handlers are found on
// the object or up its parents.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        const int DragSteps = 4;

        /// <summary>
        /// A pointer reaches the object unless a CanvasGroup above it stops raycasts or the nearest
        /// raycaster above it is disabled.
        /// </summary>
        static bool Reaches(GameObject target)
        {
            bool raycaster = false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts)) return false;
                var casters = t.GetComponents<BaseRaycaster>();
                if (raycaster || casters.Length == 0) continue;
                if (!casters.Any(c => c.isActiveAndEnabled)) return false;
                raycaster = true;
            }
            return true;
        }

        /// <summary>
        /// Where the pointer meets the object: a world object with a collider (a touch target of a
        /// 3D scene) where the first active camera shows it, any other object at its position.
        /// </summary>
        static Vector2 ScreenPoint(GameObject target)
        {
            var pos = target.transform.position;
            var camera = target.GetComponent<Collider>() == null ? null
                : Runtime.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
            return camera == null ? (Vector2)pos : (Vector2)camera.WorldToScreenPoint(pos);
        }

        /// <summary>
        /// Presses the pointer on the object and runs a frame (or <paramref name="frames"/>, a
        /// hold), then releases it and runs another: pointer-down goes to the first handler from
        /// the object up, pointer-up to the pressed object, and pointer-click too when the object
        /// is still reached and that is its click handler. False when no handler ran.
        /// </summary>
        public static bool Tap(GameObject target, int frames = 1)
        {
            if (target == null || !target.activeInHierarchy || !Reaches(target)) return false;
            Vector2 pos = ScreenPoint(target);
            Pointer(pos, TouchPhase.Began);
            var data = new PointerEventData(null) { position = pos };
            var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            bool handled = press != null;
            for (int i = 0; i < frames; i++) Step();
            Pointer(pos, TouchPhase.Ended);
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press != null && target.activeInHierarchy && Reaches(target) && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            Step();
            return handled;
        }

        /// <summary>
        /// Presses the pointer on the object and runs a frame, then moves it by delta in a few
        /// steps, a frame each, and releases it in one more frame. The drag goes to the drag
        /// handler from the object up: begin-drag (the pressed object, when another, gets its
        /// pointer-up there), drag at each step, and at the release pointer-up to the pressed
        /// object while still dragging, then end-drag. A drag is no click.
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            if (target == null || !target.activeInHierarchy || !Reaches(target)) return;
            Vector2 start = target.transform.position, pos = start;
            Pointer(pos, TouchPhase.Began);
            var data = new PointerEventData(null) { position = pos };
            var press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            var drag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            Step();
            if (drag != null)
            {
                data.dragging = true;
                ExecuteEvents.Execute(drag, data, ExecuteEvents.beginDragHandler);
                if (press != drag) { ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler); press = null; }
            }
            for (int i = 1; i <= DragSteps; i++)
            {
                var next = start + delta * ((float)i / DragSteps);
                data.delta = next - pos;
                data.position = pos = next;
                Pointer(pos, TouchPhase.Moved);
                ExecuteEvents.Execute(drag, data, ExecuteEvents.dragHandler);
                Step();
            }
            Pointer(pos, TouchPhase.Ended);
            data.delta = Vector2.zero;
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(drag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            Step();
        }
    }
}
