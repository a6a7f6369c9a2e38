// Stand-ins for Unity UI (Image, Slider, UnityEvent), TextMeshPro (TMP_Text), the OutlineFx renderer effect and
// Unity.Mathematics (quaternion): plain data that the scripts set and read; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        System.Action<T> _listeners;

        public void AddListener(System.Action<T> listener) => _listeners += listener;
        /// <summary>
        /// Invoke is internal here, while UnityEvent&lt;T&gt;.Invoke is public in Unity, so only
        /// code in this assembly can raise the event.
        /// </summary>
        internal void Invoke(T value) => _listeners?.Invoke(value);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Slider : Behaviour
    {
        [SerializeField] private float _value;

        public UnityEvent<float> onValueChanged { get; } = new();

        public float value
        {
            get => _value;
            // Unlike Unity's Slider, this setter stores the value as given, without clamping it to
            // a min and max or rounding it to a whole number. Like Unity's, it raises
            // onValueChanged only when the value changes.
            set
            {
                if (_value == value)
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text;
    }
}

namespace OutlineFx
{
    public class OutlineFx : Behaviour
    {
        public Color Color;
    }
}

namespace Unity.Mathematics
{
    public record struct quaternion(float x, float y, float z, float w)
    {
        public static quaternion identity => new(0, 0, 0, 1);
        public static implicit operator Quaternion(quaternion q) => new(q.x, q.y, q.z, q.w);
    }
}
