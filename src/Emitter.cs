/*
 * Spawns particles from this object's position at a fixed rate while enabled, each pushed along
 * the object's up axis and given a lifetime. The rate, push strength and lifetime can be changed
 * at runtime through the setters, as EmitterEditor's sliders do.
 */
using UnityEngine;

public class Emitter : MonoBehaviour
{
    [SerializeField] Particle particlePrefab;

    [SerializeField] private float emissionRate = 2;
    [SerializeField] private float strength = 1;
    [SerializeField] private float lifetime = 2;

    /// <summary>
    /// Counts disables; each emission loop remembers the count it started with and stops once the
    /// count changes.
    /// </summary>
    private int _disables;

    private async void OnEnable()
    {
        int disables = _disables;
        while (enabled)
        {
            // The wait is 1 / emissionRate seconds, so a rate of 2 gives a particle every 0.5 s; a
            // new rate takes effect from the next wait.
            await Awaitable.WaitForSecondsAsync(1 / emissionRate);
            // A disable or destroy during the wait ends this loop; enabling again starts a new one.
            if (_disables != disables)
                return;
            Emit();
        }
    }

    private void OnDisable()
    {
        _disables++;
    }

    public void SetEmissionRate(float newEmissionRate)
    {
        emissionRate = newEmissionRate;
    }

    public void SetStrength(float newStrength)
    {
        strength = newStrength;
    }

    public void SetLifetime(float newLifetime)
    {
        lifetime = newLifetime;
    }

    private void Emit()
    {
        var newParticle = Instantiate(particlePrefab, transform.position, transform.rotation);
        newParticle.SetLifetime(lifetime);
        // A velocity change ignores mass, so strength is the start speed in units per second.
        newParticle.SetVelocity(transform.up * strength);
    }
}
