/*
 * Plays the select, big-select and deselect UI sounds through FMOD for ObjectEditor. Each one is
 * skipped when its event reference is unset, so a missing sound never stops selection.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class UISounds : MonoBehaviour
{
    [SerializeField] EventReference select;
    [SerializeField] EventReference bigSelect;
    [SerializeField] EventReference deselect;
    
    public void PlaySelect()
    {
        if (select.IsNull)
            return;
        RuntimeManager.PlayOneShot(select);
    }
    
    public void PlayBigSelect()
    {
        if (bigSelect.IsNull)
            return;
        RuntimeManager.PlayOneShot(bigSelect);
    }
    
    public void PlayDeselect()
    {
        if (deselect.IsNull)
            return;
        RuntimeManager.PlayOneShot(deselect);
    }
}
