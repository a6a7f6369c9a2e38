/*
 * Swaps the on-screen control prompts to match the device the player last used. Input System
 * events are heard while the component is enabled. Each state event that changes at least one
 * control records its device and sets all five prompt images, from the PlayStation set for a
 * DualSense gamepad or from the keyboard set for any other device.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

public class ControlsDisplay : MonoBehaviour
{
    [SerializeField] private Image cursorImage;
    [SerializeField] private Image cameraImage;
    [SerializeField] private Image zoomImage;
    [SerializeField] private Image selectImage;
    [SerializeField] private Image toyboxImage;
    
    [SerializeField] private Sprite playstationCursor;
    [SerializeField] private Sprite playstationCamera;
    [SerializeField] private Sprite playstationZoom;
    [SerializeField] private Sprite playstationSelect;
    [SerializeField] private Sprite playstationToybox;

    [SerializeField] private Sprite keyboardCursor;
    [SerializeField] private Sprite keyboardCamera;
    [SerializeField] private Sprite keyboardZoom;
    [SerializeField] private Sprite keyboardSelect;
    [SerializeField] private Sprite keyboardToybox;

    InputDevice _lastDevice;

    private void OnEnable()
    {
        // The handler is added here and removed in OnDisable, so the prompts are only updated
        // while this component is enabled.
        InputSystem.onEvent += Event;
    }

    private void OnDisable()
    {
        InputSystem.onEvent -= Event;
    }

    private void Event(InputEventPtr ptr, InputDevice device)
    {
        // Only state and delta-state events carry control values; other event types are ignored.
        if (ptr.type != StateEvent.Type && ptr.type != DeltaStateEvent.Type)
            return;
        // An event that reports state but changes no control leaves the prompts as they are, so a
        // device that keeps sending unchanged state does not take them over.
        if (!ptr.EnumerateChangedControls().Any())
            return;
        
            _lastDevice = device;
            // Only this exact HID type picks the PlayStation set; any other gamepad falls into the
            // keyboard branch.
            if (_lastDevice is UnityEngine.InputSystem.DualShock.DualSenseGamepadHID)
            {
                cursorImage.sprite = playstationCursor;
                cameraImage.sprite = playstationCamera;
                zoomImage.sprite = playstationZoom;
                selectImage.sprite = playstationSelect;
                toyboxImage.sprite = playstationToybox;
            }
            else
            {
                cursorImage.sprite = keyboardCursor;
                cameraImage.sprite = keyboardCamera;
                zoomImage.sprite = keyboardZoom;
                selectImage.sprite = keyboardSelect;
                toyboxImage.sprite = keyboardToybox;
            }
    }
}
