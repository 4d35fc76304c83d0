/*
 * A Graphic that draws nothing: OnPopulateMesh clears the vertices the base filled, so the
 * component keeps a rect for UI raycasts without rendering anything. OnDrawGizmos outlines that
 * rect in the scene view.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	public class GraphicCast : Graphic
	{
        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
            RectTransform rt = rectTransform;
            Vector3 pos = rt.position;
            Vector3 half = rt.sizeDelta * 0.5f;
            // half_w mirrors half on x. With sizeDelta 100 by 50, half is (50, 25) and half_w is
            // (-50, 25), and the four lines join the corners into the bottom, top, right and left
            // edges.
            Vector3 half_w = half - Vector3.right * half.x * 2f;
            Gizmos.DrawLine(pos - half_w, pos - half);
            Gizmos.DrawLine(pos + half_w, pos + half);
            Gizmos.DrawLine(pos - half_w, pos + half);
            Gizmos.DrawLine(pos + half_w, pos - half);
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            vh.Clear();
        }
	}
}
