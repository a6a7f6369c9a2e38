// Stand-in for Unity's Input System package (UnityEngine.InputSystem): devices that hold a row of control
// values, state events raised on InputSystem.onEvent, and an action's callback context.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        internal float[] _state = Array.Empty<float>();
    }

    public class Keyboard : InputDevice { }

    public static class InputSystem
    {
        public static event Action<InputEventPtr, InputDevice> onEvent;

        /// <summary>
        /// The device sends its new control values; listeners see the event before the device takes them.
        /// </summary>
        public static void QueueStateEvent(InputDevice device, params float[] state)
        {
            onEvent?.Invoke(new InputEventPtr(device, state), device);
            device._state = state;
        }
    }

    public class InputAction
    {
        public readonly struct CallbackContext
        {
            readonly object _value;

            public CallbackContext(object value, bool performed) => (_value, this.performed) = (value, performed);

            public bool performed { get; }
            public T ReadValue<T>() where T : struct => (T)_value;
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualSenseGamepadHID : InputDevice { }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class StateEvent
    {
        public const int Type = 0x53544154;
    }

    public static class DeltaStateEvent
    {
        public const int Type = 0x444C5441;
    }

    public readonly struct InputEventPtr
    {
        readonly InputDevice _device;
        readonly float[] _state;

        internal InputEventPtr(InputDevice device, float[] state) => (_device, _state) = (device, state);

        public int type => StateEvent.Type;

        public IEnumerable<int> EnumerateChangedControls()
        {
            var old = _device._state;
            var state = _state;
            return Enumerable.Range(0, state.Length).Where(i => (i < old.Length ? old[i] : 0) != state[i]);
        }
    }
}
