// Stand-in for Unity's UI package (UnityEngine.UI) and UnityEngine.Events: components that hold their
// values and, like uGUI's, notify listeners only when a value changes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke() => listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T>
    {
        private readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();

        public void AddListener(UnityAction<T> call) => listeners.Add(call);

        public void RemoveListener(UnityAction<T> call) => listeners.Remove(call);

        public void Invoke(T arg) => listeners.ToList().ForEach(call => call(arg));
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        private float fill = 1;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    public class RawImage : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image;
    }

    public class Toggle : Behaviour
    {
        private bool on;

        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;

                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Behaviour
    {
        private float current;
        private float min;
        private float max = 1;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue
        {
            get => min;
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, min, max);

                if (clamped == current)
                    return;

                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Dropdown : Behaviour
    {
        private int current;

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public Text captionText;

        /// <summary>
        /// Setting the value here leaves captionText unchanged, unlike Unity's Dropdown, which
        /// refreshes the shown caption whenever its value is set.
        /// </summary>
        public int value
        {
            get => current;
            set
            {
                int clamped = System.Math.Max(0, System.Math.Min(value, options.Count - 1));

                if (clamped == current)
                    return;

                current = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Adding options here does not refresh captionText, unlike Unity's AddOptions, which calls
        /// RefreshShownValue after adding them.
        /// </summary>
        public void AddOptions(List<string> names) => options.AddRange(names.Select(name => new OptionData { text = name }));

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = options.Count > 0 ? options[current].text : "";
        }

        public class OptionData
        {
            public string text;
        }
    }
}
