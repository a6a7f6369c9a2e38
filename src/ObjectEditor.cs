/*
 * Tracks the one Selectable being edited and keeps it under the cursor. Switching objects first
 * returns the old one to Unselected with a deselect sound. It then marks the new one Selected,
 * plays the bigger sound if it has an editor panel, and asks it to spawn that panel. Each frame
 * the edited object is placed along the ray through the cursor, at the distance CursorBehaviour
 * recorded.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ObjectEditor : MonoBehaviour
{
    [SerializeField] private UISounds uiSounds;
    [SerializeField] private CursorBehaviour cursor;

    Camera _cam;
    Selectable _currentlyEditing;
    RectTransform _rectTransform;

    public Selectable CurrentlyEditing => _currentlyEditing;

    private void Awake()
    {
        _cam = Camera.main;
        _rectTransform = GetComponent<RectTransform>();
    }
    
    /// <summary>
    /// Calling with no argument ends the current edit without starting another.
    /// </summary>
    public void SetObjectBeingEdited(Selectable obj = null)
    {
        if (_currentlyEditing != null)
        {
            _currentlyEditing.SetState(Selectable.SelectionState.Unselected);
            uiSounds.PlayDeselect();
        }
        
        _currentlyEditing = obj;
        
        if (_currentlyEditing != null)
        {
            if (_currentlyEditing.HasEditor)
            {
                uiSounds.PlayBigSelect();
            }
            else
            {
                uiSounds.PlaySelect();
            }
            _currentlyEditing.SetState(Selectable.SelectionState.Selected);
            _currentlyEditing.SpawnEditor();
        }
    }

    private void Update()
    {
        if (_currentlyEditing)
        {
            var cameraRay = _cam.ScreenPointToRay(cursor.GetComponent<RectTransform>().position);
            // The object is placed from the camera's position along the cursor ray; for example, a
            // distance of 5 puts it 5 units from the camera.
            _currentlyEditing.transform.position = _cam.transform.position + cameraRay.direction * cursor.CurrentDistance;
            
        }
    }
}
