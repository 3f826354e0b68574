// Stand-in for the game engine's API (UnityEngine.UI): Canvas, CanvasGroup, Font, graphics, selectables and mesh effects. Plain behaviour only.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
        public Vector2 uv1;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> _Verts;

        internal VertexHelper(List<UIVertex> verts)
        {
            _Verts = verts;
        }

        public int currentVertCount => _Verts.Count;

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _Verts[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _Verts[i] = vertex;
        }
    }

    public class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> _Dirty = new List<Graphic>();

        private Color _Color = Color.white;

        // The mesh built at the end of the frame after SetVerticesDirty, after the mesh effects.
        [System.NonSerialized]
        public List<UIVertex> Vertices = new List<UIVertex>();

        public Color color
        {
            get { return _Color; }
            // Every set marks the mesh dirty, even when the color is unchanged; Unity marks it
            // dirty only when the value actually changes.
            set { _Color = value; SetVerticesDirty(); }
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        public void SetVerticesDirty()
        {
            if (!_Dirty.Contains(this))
            {
                _Dirty.Add(this);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }

        // Called by the frame loop at the end of each frame: rebuilds the dirty graphics that are
        // active and enabled, in the order they were marked.
        internal static void RebuildDirty()
        {
            var dirty = _Dirty.ToArray();
            _Dirty.Clear();
            foreach (var graphic in dirty)
            {
                if (graphic != null && graphic.isActiveAndEnabled)
                {
                    graphic.Rebuild();
                }
            }
        }

        internal static void ResetDirty()
        {
            _Dirty.Clear();
        }

        // A quad at the rect's corners (bottom left, top left, top right, bottom right), handed to
        // each enabled mesh effect on the object.
        private void Rebuild()
        {
            var rt = rectTransform;
            Rect r = rt != null ? rt.rect : default(Rect);
            var verts = new List<UIVertex>
            {
                Vertex(r.xMin, r.yMin, 0f, 0f),
                Vertex(r.xMin, r.yMax, 0f, 1f),
                Vertex(r.xMax, r.yMax, 1f, 1f),
                Vertex(r.xMax, r.yMin, 1f, 0f),
            };
            var vh = new VertexHelper(verts);
            foreach (var effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.enabled)
                {
                    effect.ModifyMesh(vh);
                }
            }
            Vertices = verts;
        }

        private UIVertex Vertex(float x, float y, float u, float v)
        {
            return new UIVertex { position = new Vector3(x, y, 0f), color = _Color, uv0 = new Vector2(u, v) };
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite _Sprite;

        public Sprite sprite
        {
            get { return _Sprite; }
            set { _Sprite = value; SetVerticesDirty(); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture _Texture;

        private Rect _UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return _Texture; }
            set { _Texture = value; SetVerticesDirty(); }
        }

        public Rect uvRect
        {
            get { return _UVRect; }
            set { _UVRect = value; SetVerticesDirty(); }
        }
    }

    public class Text : MaskableGraphic
    {
        private string _Text = "";

        private int _FontSize = 14;

        public Font font;

        public string text
        {
            get { return _Text; }
            set { _Text = value ?? ""; SetVerticesDirty(); }
        }

        public int fontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; SetVerticesDirty(); }
        }

        // Estimate: 0.6 × fontSize per ASCII character, 1 × fontSize per other character; the
        // widest line.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in _Text.Split('\n'))
                {
                    float width = 0f;
                    foreach (var c in line)
                    {
                        width += c < 128 ? _FontSize * 0.6f : _FontSize;
                    }
                    widest = Mathf.Max(widest, width);
                }
                return widest;
            }
        }

        // Estimate: 1.2 × fontSize per line.
        public float preferredHeight => _Text.Split('\n').Length * _FontSize * 1.2f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public Image image => GetComponent<Image>();

        // Interactable and every CanvasGroup on this object and above is interactable.
        public bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Not cloned: an instantiated button starts with no listeners.
        [System.NonSerialized]
        private ButtonClickedEvent _OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            Press();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        private void Press()
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                _OnClick.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        private float _Value;

        public float value
        {
            get { return _Value; }
            // This always clamps to 0..1 and raises no change event; Unity clamps to
            // minValue..maxValue (0 and 1 unless set) and raises onValueChanged.
            set { _Value = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetGraphicDirty();
        }

        protected override void OnDisable()
        {
            SetGraphicDirty();
            base.OnDisable();
        }

        private void SetGraphicDirty()
        {
            var g = graphic;
            if (g != null)
            {
                g.SetVerticesDirty();
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
