/*
 * Moves an on-screen cursor from a two-axis move input and, each frame, casts a ray from the main
 * camera through it. In sandbox mode the Selectable hit becomes the current object: its selection
 * state picks the cursor icon and label, and its hit distance is kept for ObjectEditor to hold an
 * edited object at. In toybox mode the Selectable hit becomes the toybox item instead. Confirm
 * either starts or ends editing through ObjectEditor, or spawns the toybox item's world prefab;
 * the toybox action switches between the two modes.
 */
using System;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class CursorBehaviour : MonoBehaviour
{
    [SerializeField] private Image cursor;
    [SerializeField] private float moveScale;
    [SerializeField] private LayerMask moveableMask;
    [SerializeField] private LayerMask toyboxMask;
    [SerializeField] private ObjectEditor editor;
    [SerializeField] public Toybox toybox;
    [SerializeField] private CursorMode cursorMode;
    
    [SerializeField] private Image cursorSprite;
    [SerializeField] private TMP_Text cursorText;
    [SerializeField] private Sprite cursorIcon;
    [SerializeField] private Sprite playstationButton;
    [SerializeField] private Sprite grabIcon;
    
    
    Vector3 _cursorMovement;
    Camera _cam;
    Selectable _currentObject;
    float _currentDistance;
    
    public Selectable CurrentObject => _currentObject;
    public float CurrentDistance => _currentDistance;

    private void Awake()
    {
        _cam = Camera.main;
    }

    private void Update()
    {
        // Input is scaled by frame time and moveScale, so speed is per second; for example, input
        // (1, 0) with moveScale 500 on a 0.02 s frame moves the cursor 10 units right.
        cursor.rectTransform.localPosition += _cursorMovement * (Time.deltaTime * moveScale);
        
        Ray cameraRay = _cam.ScreenPointToRay(cursor.rectTransform.position);
        
        if (cursorMode == CursorMode.Sandbox)
        {
            // While an object is being edited, the current object and distance are frozen, so the
            // edited object stays at the distance it had when it was picked.
            if (!editor.CurrentlyEditing)
            {
                // Only colliders on moveableMask within 100 units count; a collider without a
                // Selectable clears the current object but keeps the last distance.
                if (Physics.Raycast(cameraRay.origin, cameraRay.direction, out RaycastHit hitResult, 100, moveableMask))
                {
                    _currentObject = hitResult.collider.TryGetComponent(out Selectable selectable) ? selectable : null;
                    // The distance is only taken while highlighted, so once the object is Selected
                    // it stays fixed for ObjectEditor.
                    if (_currentObject && _currentObject.State == Selectable.SelectionState.Highlighted)
                    {
                        _currentDistance = hitResult.distance;
                    }
                }
                else
                {
                    editor.SetObjectBeingEdited();
                    _currentObject = null;
                    // -1 marks that nothing is under the cursor.
                    _currentDistance = -1;
                }
            }

            if (_currentObject)
            {
                // The object's state picks both the icon and the label; a value outside the three
                // states throws.
                cursorSprite.sprite = _currentObject.State switch
                {
                    Selectable.SelectionState.Unselected => cursorIcon,
                    Selectable.SelectionState.Highlighted => playstationButton,
                    Selectable.SelectionState.Selected => grabIcon,
                    _ => throw new ArgumentOutOfRangeException()
                };
                
                cursorText.text = _currentObject.State switch
                {
                    Selectable.SelectionState.Unselected => "",
                    Selectable.SelectionState.Highlighted => "Select",
                    Selectable.SelectionState.Selected => "Move",
                    _ => throw new ArgumentOutOfRangeException()
                };
                
            }
            else
            {
                cursorSprite.sprite = cursorIcon;
                cursorText.text = "";
            }
            
        }
        else
        {
            cursorSprite.sprite = cursorIcon;
            cursorText.text = "";
            // Opening the toybox ends any edit, so no object is dragged while the menu is shown.
            editor.SetObjectBeingEdited();
            // The item changes only on a hit; a miss keeps the last item, and a hit on a collider
            // without a Selectable sets it to null.
            if (Physics.Raycast(cameraRay.origin, cameraRay.direction, out RaycastHit hitResult, 100, toyboxMask))
            {
                toybox.item = hitResult.collider.TryGetComponent(out Selectable selectable) ? selectable : null;
            }
        }
    }
    
    public void OnMove(InputAction.CallbackContext context)
    {
        var movement = context.ReadValue<Vector2>();
        // Only the latest value is stored; Update applies it every frame, so the cursor keeps
        // moving for as long as a non-zero value is held.
        _cursorMovement = new Vector3(movement.x, movement.y, 0);
        
    }

    public void OnConfirm(InputAction.CallbackContext context)
    {
        // Acting only in the performed phase makes one press act once, not also on started or
        // canceled.
        if (!context.performed) return;
        if (cursorMode == CursorMode.Sandbox)
        {
            // Confirm toggles editing: it ends the current edit, or else starts editing whatever
            // is under the cursor.
            if (editor.CurrentlyEditing != null)
            {
                editor.SetObjectBeingEdited();
            }
            else
            {
                editor.SetObjectBeingEdited(_currentObject);
            }
        }
        else
        {
            // Spawns the toybox item's prefab at the origin with unit scale and no rotation, and
            // hands it this cursor so its Selectable can read the cursor state.
            GameObject g = Instantiate(toybox.item.worldPrefab);
            g.GetComponent<Selectable>().cursor = this;
            g.transform.localScale = Vector3.one;
            g.transform.position = Vector3.zero;
            g.transform.rotation = quaternion.identity;
            
            toybox.Hide();
            // Hide sets the hidden flag before its first await, so Shown is already false here and
            // the mode returns to Sandbox.
            cursorMode = toybox.Shown ? CursorMode.ToyboxMenu : CursorMode.Sandbox;
        }
    }

    public void OnToybox(InputAction.CallbackContext context)
    {
        if (!context.performed) return;
        toybox.Toggle();
        // Toggle is not awaited, but Show and Hide change the flag before their tweens start, so
        // Shown already holds the new state.
        cursorMode = toybox.Shown ? CursorMode.ToyboxMenu : CursorMode.Sandbox;
    }

    
    public enum CursorMode
    {
        Sandbox,
        ToyboxMenu,
    }
}
