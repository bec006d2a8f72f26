// Stand-in for uGUI (UnityEngine.UI): the components hold their values and run their events; no
// drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);

        /// <summary>A UI object's transform is a RectTransform.</summary>
        public RectTransform rectTransform
        {
            get { return gameObject.AddComponent<RectTransform>(); }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    /// <summary>No layout runs here: a rebuild has nothing to do.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>Typed text shows in its text component, as on screen.</summary>
    public class InputField : Selectable
    {
        string m_Text = "";

        public Text textComponent { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (textComponent != null)
                    textComponent.text = m_Text;
            }
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        static readonly Material defaultMaterial = new Material { name = "Default UI Material" };

        public static Material GetDefaultCanvasMaterial()
        {
            return defaultMaterial;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>A finger's move over the screen: the host passes a drag as "DX,DY".</summary>
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }
}
