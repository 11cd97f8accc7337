// Stand-in for the engine's UI (UnityEngine.UI: Graphic, Text, Image, Button, ScrollRect, layout
// group, outline effect), UnityEngine.Events (UnityEvent, UnityAction: listeners
// really called) and UnityEngine.EventSystems: components that keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>A UI object's transform is a RectTransform (a plain one is turned into one).</summary>
        public RectTransform rectTransform { get { return (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        Image imageValue;
        public bool interactable { get; set; } = true;
        /// <summary>The image the selectable shows: its object's Image, which a scene's button always has (added when missing).</summary>
        public Image image
        {
            get { return imageValue ? imageValue : imageValue = GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
            set { imageValue = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click on the button, as the host's touch gives it: calls the listeners when the button takes input.</summary>
        public void Press()
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;

        // Normalized 0 shows the bottom of the content, at y 0; 1 its top, the content moved down by its hidden height
        // (MapUI reads the scroll as -y).
        float Hidden { get { return content.sizeDelta.y - ((RectTransform)gameObject.AddComponent(typeof(RectTransform))).sizeDelta.y; } }
        public float verticalNormalizedPosition
        {
            get { return content == null || Hidden <= 0 ? 0f : -content.anchoredPosition.y / Hidden; }
            set { if (content != null) content.anchoredPosition = new Vector2(content.anchoredPosition.x, -value * Math.Max(0f, Hidden)); }
        }
    }

    public class LayoutGroup : EventSystems.UIBehaviour { }
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class Shadow : EventSystems.UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }
    public class Outline : Shadow { }
}
