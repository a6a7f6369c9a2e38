using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Base for the in-play UI panels a Selectable spawns; both calls are awaitable so callers can wait
/// for the animations.
/// </summary>
public abstract class PlayModeEditor : MonoBehaviour
{
    protected Selectable _target;

    /// <summary>
    /// The Selectable that spawns the panel hands itself over, so the panel knows what it edits.
    /// </summary>
    public void SetTarget(Selectable target)
    {
        _target = target;
    }

    public abstract Task Spawn();
    public abstract Task<PlayModeEditor> Despawn();
}
