// Stand-in for the Unity engine's canvas parts (not Unity's code): Canvas, CanvasGroup,
// CanvasScaler and GraphicRaycaster keep their settings (in fields, which Instantiate copies);
// nothing is drawn. The raycaster finds the graphics under it whose rectangle holds the pointer.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        float _PlaneDistance = 100f;
        Camera _WorldCamera;
        int _SortingOrder;
        bool _OverrideSorting;

        public float planeDistance { get { return _PlaneDistance; } set { _PlaneDistance = value; } }
        public Camera worldCamera { get { return _WorldCamera; } set { _WorldCamera = value; } }
        public int sortingOrder { get { return _SortingOrder; } set { _SortingOrder = value; } }
        public bool overrideSorting { get { return _OverrideSorting; } set { _OverrideSorting = value; } }
    }

    /// <summary>Alpha, interaction and raycast blocking for the UI below it.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        float _Alpha = 1f;
        bool _Interactable = true, _BlocksRaycasts = true;

        public float alpha { get { return _Alpha; } set { _Alpha = value; } }
        public bool interactable { get { return _Interactable; } set { _Interactable = value; } }
        public bool blocksRaycasts { get { return _BlocksRaycasts; } set { _BlocksRaycasts = value; } }
    }

}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        Vector2 _ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return _ReferenceResolution; } set { _ReferenceResolution = value; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>Adds, topmost first, the active graphics below this object whose world rectangle holds the pointer.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var corners = new Vector3[4];
            var hits = new List<RaycastResult>();
            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                if (!g.isActiveAndEnabled || g.rectTransform == null) continue;
                g.rectTransform.GetWorldCorners(corners);
                var p = eventData.position;
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                    hits.Add(new RaycastResult { gameObject = g.gameObject });
            }
            hits.Reverse();
            resultAppendList.AddRange(hits);
        }
    }
}
