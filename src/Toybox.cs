/*
 * A menu panel that slides between a hidden height and an on-screen height, playing an FMOD sound
 * each way. The shown flag changes before the slide starts, so callers that read Shown right after
 * Toggle or Hide see the new state while the tween is still running.
 */
using System.Threading.Tasks;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class Toybox : MonoBehaviour
{
    [SerializeField] public Selectable item;
    [SerializeField] private float startY = -1600;
    [SerializeField] EventReference open;
    [SerializeField] EventReference close;
    RectTransform _rect;
    bool _shown;

    public bool Shown => _shown;

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
        // The hidden height is applied in both Awake and Start, so the panel begins off screen.
        _rect.localPosition = new Vector3(_rect.localPosition.x, startY, 0);
    }

    private void Start()
    {
        _rect.localPosition = new Vector3(_rect.localPosition.x, startY, 0);
    }

    /// <summary>
    /// Being async void, Toggle cannot be awaited by callers.
    /// </summary>
    public async void Toggle()
    {
        if (_shown)
            await Hide();
        else
            await Show();
    }

    async Task Show()
    {
        // An unset open sound skips only the sound.
        if (!open.IsNull)
            RuntimeManager.PlayOneShot(open);
        
        _shown = true;
        // The shown position is local y -720, reached in a third of a second.
        await _rect.DOLocalMove(new Vector3(_rect.localPosition.x, -720f, 0) , 1f/3f).SetEase(Ease.OutCubic).AsyncWaitForCompletion();
    }

    public async Task Hide()
    {
        // Likewise an unset close sound skips only the sound.
        if (!close.IsNull)
            RuntimeManager.PlayOneShot(close);
        
        _shown = false;
        await _rect.DOLocalMove(new Vector3(_rect.localPosition.x, startY, 0) , 1f/3f).SetEase(Ease.InCubic).AsyncWaitForCompletion();
    }
}
