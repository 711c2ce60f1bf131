// Stands in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events; the engine is not
// rebuilt). Buttons, images, sliders and scroll views hold their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>A prefab copy keeps the persistent listeners and none added at run time.</summary>
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> persistent = new List<UnityAction>();
        private List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);

        /// <summary>What the editor's wiring of a scene or prefab does.</summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke() => persistent.Concat(runtime).ToList().ForEach(call => call());

        internal override UnityEventBase Copy()
        {
            // MemberwiseClone leaves the copy sharing the original's persistent list, so a
            // persistent listener added to either shows in both; Unity gives each instance its
            // own.
            var copy = (UnityEvent) MemberwiseClone();
            copy.runtime = new List<UnityAction>();
            return copy;
        }
    }

    /// <summary>
    /// Holds run-time listeners only, so a copy has none; Unity's generic event also keeps
    /// persistent ones wired in the editor.
    /// </summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> runtime = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => runtime.Add(call);

        public void Invoke(T0 arg0) => runtime.ToList().ForEach(call => call(arg0));

        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent<T0>) MemberwiseClone();
            copy.runtime = new List<UnityAction<T0>>();
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool preserveAspect;
    }

    public class Button : Component
    {
        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public class ButtonClickedEvent : UnityEvent { }
    }

    /// <summary>The value stays within min..max; onValueChanged is raised only when it changes.</summary>
    public class Slider : Component
    {
        [SerializeField] private float m_Value;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; this.value = m_Value; }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public float value
        {
            get => m_Value;
            set
            {
                var v = Math.Min(Math.Max(value, m_MinValue), m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public class SliderEvent : UnityEvent<float> { }
    }

    public class ScrollRect : Component
    {
        public Vector2 normalizedPosition;
    }
}
