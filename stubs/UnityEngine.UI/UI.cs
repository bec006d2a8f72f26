// Stand-in for uGUI (UnityEngine.UI): the components hold their values and run their events; no
// drawing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        // Kept in serialized fields, so a copy keeps them as Unity's would.
        [SerializeField] Color m_Color = new Color(1, 1, 1, 1);

        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>A UI object's transform is a RectTransform.</summary>
        public RectTransform rectTransform
        {
            get { return gameObject.AddComponent<RectTransform>(); }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get; set; } = 1f;
        public Material material { get; set; } = new Material();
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
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>No event system runs here: selecting has nothing to change.</summary>
        public void Select()
        {
        }
    }

    /// <summary>Typed text shows in its text component, as on screen.</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string m_Text = "";

        public Text textComponent { get; set; }
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                string changed = value ?? "";
                if (m_Text == changed)
                    return;
                m_Text = changed;
                if (textComponent != null)
                    textComponent.text = m_Text;
                onValueChanged.Invoke(m_Text);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool m_IsOn;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        /// <summary>A change tells the listeners, as a tap on the toggle does.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        /// <summary>A change tells the listeners, as a drag of the handle does.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    /// <summary>A scroll view: its horizontal position, from 0 (left) to 1 (right).</summary>
    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }

        /// <summary>How far the content is scrolled: 1 at the top, 0 at the bottom.</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class Dropdown : Selectable
    {
        readonly List<string> options = new List<string>();
        int m_Value;

        /// <summary>The chosen option's index; choosing shows it in the caption.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                RefreshShownValue();
            }
        }

        /// <summary>Shows the chosen option.</summary>
        public Text captionText;

        public void ClearOptions()
        {
            options.Clear();
            value = 0;
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : "";
        }
    }

    public class RawImage : Graphic
    {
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
