using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core
{
    /// <summary>
    /// Component shortcuts, and setters that change one value and keep the rest.
    /// </summary>
    public static class GameObjectExtension
    {
        //==================================================
        //
        //  Get
        //
        //==================================================

        public static Button GetButton(this GameObject go)
        {
            return go.GetComponent<Button>();
        }

        public static Text GetText(this GameObject go)
        {
            return go.GetComponent<Text>();
        }

        public static Image GetImage(this GameObject go)
        {
            return go.GetComponent<Image>();
        }

        public static SpriteRenderer GetSpriteRenderer(this GameObject go)
        {
            return go.GetComponent<SpriteRenderer>();
        }

        public static RectTransform GetRectTransform(this GameObject go)
        {
            return go.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Includes inactive children.
        /// </summary>
        public static Text GetChildText(this GameObject go)
        {
            return go.GetComponentInChildren<Text>(true);
        }

        //==================================================
        //
        //  Set
        //
        //==================================================

        public static void SetSizeX(this SpriteRenderer sr, float x)
        {
            sr.size = new Vector2(x, sr.size.y);
        }

        public static void SetSizeY(this SpriteRenderer sr, float y)
        {
            sr.size = new Vector2(sr.size.x, y);
        }

        public static void SetSizeY(this RectTransform rect, float y)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, y);
        }

        public static void SetSizeY(this BoxCollider2D collider, float y)
        {
            collider.size = new Vector2(collider.size.x, y);
        }

        public static void SetOffsetY(this BoxCollider2D collider, float y)
        {
            collider.offset = new Vector2(collider.offset.x, y);
        }

        public static void SetColorA(this SpriteRenderer sr, float a)
        {
            var c = sr.color;
            sr.color = new Color(c.r, c.g, c.b, a);
        }

        public static void SetLocalPositionY(this Transform t, float y)
        {
            var p = t.localPosition;
            t.localPosition = new Vector3(p.x, y, p.z);
        }

        public static void SetScaleY(this Transform t, float y)
        {
            var s = t.localScale;
            t.localScale = new Vector3(s.x, y, s.z);
        }
    }
}
