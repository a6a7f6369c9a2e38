using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Base for the in-play UI panels a Selectable spawns; both calls are awaitable so callers can wait
/// for the animations.
/// </summary>
public abstract class PlayModeEditor : MonoBehaviour
{
    public abstract Task Spawn();
    public abstract Task<PlayModeEditor> Despawn();
}
