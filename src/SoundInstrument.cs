/*
 * Plays an FMOD one-shot when a particle starts touching, keeps touching or stops touching this
 * object's collider. Only objects tagged Particle count, and any event left unset is skipped.
 */
using FMODUnity;
using UnityEngine;

public class SoundInstrument : MonoBehaviour
{
    [SerializeField] private EventReference onCollide, onStay, onExit;

    private void OnCollisionEnter(Collision other)
    {
        if (!other.gameObject.CompareTag("Particle"))
            return;
        if (onCollide.IsNull)
            return;
        RuntimeManager.PlayOneShot(onCollide);
    }

    private void OnCollisionStay(Collision other)
    {
        if (!other.gameObject.CompareTag("Particle"))
            return;
        if (onStay.IsNull)
            return;
        // Stay fires every physics step while contact lasts, so this sound repeats for each step.
        RuntimeManager.PlayOneShot(onStay);
    }
    
    private void OnCollisionExit(Collision other)
    {
        if (!other.gameObject.CompareTag("Particle"))
            return;
        if (onExit.IsNull)
            return;
        RuntimeManager.PlayOneShot(onExit);
    }
}
