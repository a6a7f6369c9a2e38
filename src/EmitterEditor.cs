/*
 * A side panel that edits the Emitter on its target Selectable. On start it links its three
 * sliders to the emitter's setters and slides in from 200 units to the right while scaling up.
 * Despawn plays the reverse and then destroys the panel.
 */
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class EmitterEditor : PlayModeEditor
{
    [SerializeField] private Slider _spawnRate;
    [SerializeField] private Slider _momentum;
    [SerializeField] private Slider _lifetime;

    private RectTransform _rectTransform;

    /// <summary>
    /// Start runs after Selectable.SpawnEditor has called SetTarget on the new instance, so _target
    /// is already set here.
    /// </summary>
    private void Start()
    {
        var emitter = _target.GetComponent<Emitter>();
        _spawnRate.onValueChanged.AddListener(emitter.SetEmissionRate);
        _momentum.onValueChanged.AddListener(emitter.SetStrength);
        _lifetime.onValueChanged.AddListener(emitter.SetLifetime);
        // The entrance animation is not awaited; Start returns at once.
        Spawn();
    }

    public override async Task Spawn()
    {
        _rectTransform = GetComponent<RectTransform>();
        
        _rectTransform.position += new Vector3(200, 0, 0);
        // The move and scale tweens both last 0.333 s; only the scale tween is awaited, and the
        // two finish together.
        _rectTransform.DOMove(_rectTransform.transform.position - new Vector3(200, 0, 0), 0.333f).SetEase(Ease.OutCubic);
        await transform.DOScale(Vector3.one, 0.333f).SetEase(Ease.OutCubic).AsyncWaitForCompletion();
    }

    public override async Task<PlayModeEditor> Despawn()
    {
        _rectTransform = GetComponent<RectTransform>();
        if (_rectTransform != null)
        {
            _rectTransform.DOMove(_rectTransform.transform.position + new Vector3(200, 0, 0), 0.333f).SetEase(Ease.InCubic);
            await transform.DOScale(Vector3.zero, 0.333f).SetEase(Ease.InCubic).AsyncWaitForCompletion();
            // The panel is destroyed only after it has shrunk to zero; the result is always null.
            Destroy(gameObject);
        }

        return null;
    }
}
