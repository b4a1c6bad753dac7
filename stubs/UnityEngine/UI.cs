// Stand-in for Unity's UI (UnityEngine.UI) widgets: Graphic/MaskableGraphic/Image/Text, Selectable/
// Button/Slider, InputField, ScrollRect, LayoutGroup/GridLayoutGroup, SpriteState and VertexHelper. They
// are MonoBehaviours that only hold their values (nothing is drawn or laid out). Also the few types that give the
// UnityEngine.EventSystems, UnityEngine.Events and UnityEngine.SceneManagement namespaces a body.
// The project's own UnityEngine.UI.Empty4Raycast (src/) derives from MaskableGraphic.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Material material { get; set; }

        protected bool useLegacyMeshGeneration { get; set; } = true;

        // Never called headless: nothing is meshed.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string m_text = "";

        // Never null: null is stored as "".
        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }

    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public SpriteState spriteState { get; set; }
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    // Used by the framework (SetInputText); holds its text.
    public class InputField : Selectable
    {
        string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }
}
