/*
 * An object the cursor can highlight, select and edit, shown by an outline whose colour follows
 * its state. Each frame it compares itself with the cursor's current object, or with the toybox
 * item while the toybox is shown, to set its own state; ObjectEditor sets Selected directly. It
 * also owns at most one instance of its editor panel, created under the object tagged EditorCanvas
 * and despawned when the cursor moves away or the object drops back to Highlighted.
 */
using System;
using UnityEngine;
using OutlineFx;

public class Selectable : MonoBehaviour
{
    [SerializeField] private OutlineFx.OutlineFx outline;
    [SerializeField] private SelectionState selectionState;
    [SerializeField] public CursorBehaviour cursor;
    [SerializeField] private PlayModeEditor playModeEditor;
    [SerializeField] public GameObject worldPrefab;

    private PlayModeEditor _editorInstance;

    public SelectionState State => selectionState;

    public bool HasEditor => playModeEditor != null;

    public void SetState(SelectionState state)
    {
        selectionState = state;
    }
    
    private async void Update()
    {
        if (!cursor.toybox.Shown)
        {
            // Not under the cursor means Unselected, and any open panel is closed.
            if (cursor.CurrentObject != this)
            {
                SetState(SelectionState.Unselected);
                if (_editorInstance)
                {
                    // The field is cleared before the await, so a later frame does not despawn the
                    // same panel a second time.
                    var instance = _editorInstance;
                    _editorInstance = null;
                    await instance.Despawn();
                }
            }
            else if(selectionState == SelectionState.Unselected)
            {
                SetState(SelectionState.Highlighted);
                if (_editorInstance)
                {
                    var instance = _editorInstance;
                    _editorInstance = null;
                    await instance.Despawn();
                }
            }

            switch(selectionState)
            {
                case SelectionState.Unselected:
                    outline.enabled = false;
                    break;
                case SelectionState.Highlighted:
                    outline.enabled = true;
                    outline.Color = Color.green;
                    break;
                case SelectionState.Selected:
                    outline.enabled = true;
                    outline.Color = Color.cyan;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            // While the toybox is shown, only the toybox item is highlighted, and the state is
            // written directly.
            if (cursor.toybox.item != this)
            {
                selectionState = SelectionState.Unselected;
                outline.enabled = false;
            }
            else
            {
                selectionState = SelectionState.Highlighted;
                outline.Color = Color.green;
                outline.enabled = true;
            }
        }
    }

    public void SpawnEditor()
    {
        // Any earlier panel is closed without waiting before a new one is made.
        if (_editorInstance)
        {
            var instance = _editorInstance;
            _editorInstance = null;
            instance.Despawn();
        }
        if (playModeEditor)
        {
            // Requires an object tagged EditorCanvas in the scene; the panel is parented to it.
            _editorInstance = Instantiate(playModeEditor, GameObject.FindGameObjectWithTag("EditorCanvas").transform);
            _editorInstance.SetTarget(this);
        }
    }
    
    public enum SelectionState
    {
        Unselected,
        Highlighted,
        Selected,
    }
}
