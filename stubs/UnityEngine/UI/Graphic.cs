// Stand-in for the Unity engine's UI graphics (not Unity's code): Graphic, Text, Image and RawImage
// keep their colour, text and sprite; nothing is drawn. The state is in fields, which
// Instantiate copies.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The vertices a graphic would draw: the corners of its rectangle.</summary>
    public class VertexHelper
    {
        internal readonly List<Vector3> Positions = new List<Vector3>();

        public void Clear() { Positions.Clear(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color _Color = Color.white;

        public virtual Color color { get { return _Color; } set { _Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            vh.Clear();
            vh.Positions.Add(new Vector3(r.xMin, r.yMin));
            vh.Positions.Add(new Vector3(r.xMin, r.yMax));
            vh.Positions.Add(new Vector3(r.xMax, r.yMax));
            vh.Positions.Add(new Vector3(r.xMax, r.yMin));
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _Text = string.Empty;
        Font _Font;

        public virtual string text { get { return _Text; } set { _Text = value; } }
        public Font font { get { return _Font; } set { _Font = value; } }
    }

    public class Image : MaskableGraphic
    {
        Sprite _Sprite, _OverrideSprite;
        float _FillAmount = 1f;

        public Sprite sprite { get { return _Sprite; } set { _Sprite = value; } }

        /// <summary>The shown share of a filled image, kept within 0 to 1.</summary>
        public float fillAmount { get { return _FillAmount; } set { _FillAmount = Mathf.Clamp01(value); } }

        /// <summary>The sprite shown: the override when one is set, else the sprite.</summary>
        public Sprite overrideSprite { get { return _OverrideSprite != null ? _OverrideSprite : _Sprite; } set { _OverrideSprite = value; } }
    }

    public class RawImage : MaskableGraphic { }
}
