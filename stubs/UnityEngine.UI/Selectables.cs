// Stand-in for the Unity UI package (UnityEngine.UI): buttons, toggles, sliders and dropdowns. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // Host side: whether a click reaches it: active, enabled, interactable, and no enabled
        // CanvasGroup on or above it forbids interaction or blocks raycasts, as in Unity.
        public bool Clickable
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy || !interactable) return false;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    CanvasGroup g = t.GetComponent<CanvasGroup>();
                    if (g != null && g.enabled && !(g.interactable && g.blocksRaycasts)) return false;
                }
                return true;
            }
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Host side: a click on the button; false when the click cannot reach it.
        public bool Press()
        {
            if (!Clickable) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1, v;

        public float minValue { get => min; set { min = value; Set(v); } }
        public float maxValue { get => max; set { max = value; Set(v); } }
        public float value { get => v; set => Set(value); }

        // Kept within the range; listeners hear of every change.
        void Set(float x)
        {
            x = Mathf.Clamp(x, min, max);
            if (x == v) return;
            v = x;
            onValueChanged.Invoke(x);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
        int v;

        // Kept to an index of the options; without options it stays as it is.
        public int value
        {
            get => v;
            set { if (options.Count > 0) v = Mathf.Clamp(value, 0, options.Count - 1); }
        }

        public void ClearOptions() { options.Clear(); v = 0; }

        // No caption is shown.
        public void RefreshShownValue() { }
    }
}
