// Stand-in for the Unity engine's ScrollRect (not Unity's code): it keeps a vertical position from 0
// (bottom) to 1 (top) and a velocity. A drag moves the position by the pointer's travel over the
// view's height; after the drag the velocity decays as inertia does and keeps moving the position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        const float DecelerationRate = 0.135f;
        float _Vertical;
        Vector2 _Velocity;
        bool _Dragging;

        public float verticalNormalizedPosition { get { return _Vertical; } set { _Vertical = value; } }
        public Vector2 velocity { get { return _Velocity; } set { _Velocity = value; } }

        /// <summary>There is no layout to rebuild: nothing is drawn.</summary>
        public virtual void Rebuild(CanvasUpdate executing) { }

        float ViewHeight
        {
            get
            {
                var rt = transform as RectTransform;
                float h = rt == null ? 0f : rt.rect.height;
                return h > 0f ? h : Screen.height;
            }
        }

        void Move(float dy) { verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - dy / ViewHeight); }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            _Dragging = true;
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_Dragging || !IsActive()) return;
            Move(eventData.delta.y);
            velocity = eventData.delta / Time.unscaledDeltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { _Dragging = false; }

        protected virtual void LateUpdate()
        {
            if (_Dragging || velocity == Vector2.zero) return;
            float dt = Time.unscaledDeltaTime;
            velocity *= Mathf.Pow(DecelerationRate, dt);
            if (velocity.magnitude < 1f) velocity = Vector2.zero;
            Move(velocity.y * dt);
        }
    }
}
