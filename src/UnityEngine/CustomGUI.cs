/*
 * Static helpers for immediate-mode GUI: draw a label with a one-pixel outline, and scale sizes
 * from a 640-pixel-wide design to the current screen width.
 */
using UnityEngine;

namespace UnityEngine
{
    public class CustomGUI
    {
        const float EstimateWidth = 640;  // 適当に640x960な感じで作る

        public static void DrawOutlinedLabel(Rect rect, string text, GUIStyle style, Color outlineColor, Color textColor)
        {
            if (style == null)
            {
                style = GUI.skin.label;
            }

            // The style, which may be the shared skin label, is recolored for each pass and
            // restored at the end, so callers see it unchanged.
            Color defaultTextColor = style.normal.textColor;
            Vector2[] offsets = { Vector2.up, Vector2.left, Vector2.right, Vector2.down };

            style.normal.textColor = outlineColor;
            foreach (var offset in offsets)
            {
                Rect outlineRect = rect;
                outlineRect.position += offset;
                GUI.Label(outlineRect, text, style);
            }

            style.normal.textColor = textColor;
            GUI.Label(rect, text, style);

            style.normal.textColor = defaultTextColor;
        }

        /// <summary>
        /// Example: on a 1280-wide screen the factor is 2, so 20 becomes 40. On a 750-wide screen,
        /// 20 gives 23.4375, truncated to 23.
        /// </summary>
        public static int ConvertSuitableFontSize(int fontSize)
        {
            float convertedValue = fontSize * ((float)Screen.width / EstimateWidth);
            return (int)convertedValue;
        }

        public static float ConvertResolutionBasedSize(float size)
        {
            return size * ((float)Screen.width / EstimateWidth);
        }
    }
}
