// Stand-in for the Unity engine's event system (not Unity's code): UIBehaviour, the event data, the
// EventSystem that keeps the selected object, and the raycasters. No input module runs: the host's
// Tap and Drag send the pointer events (UI/HostInput.cs).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Where the pointer is, and how far it moved since the last event.</summary>
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
    }

    /// <summary>A graphic that a raycaster found under the pointer.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _Current;
        GameObject _Selected;

        /// <summary>
        /// The EventSystem enabled last. The scenes, which would hold one, are not written, so one is
        /// made on first use when none is enabled.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (_Current == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    _Current = go.AddComponent<EventSystem>();
                }
                return _Current;
            }
        }

        void OnEnable() { _Current = this; }

        void OnDisable() { if (_Current == this) _Current = null; }

        public void SetSelectedGameObject(GameObject selected) { _Selected = selected; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }
}
