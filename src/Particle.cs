/*
 * A physics particle that destroys itself after its lifetime. Emitter sets the lifetime and
 * velocity right after instantiation, before Start runs, so the wait uses the value that was set.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(SphereCollider))]
public class Particle : MonoBehaviour
{
    private Rigidbody _rigidbody;
    [SerializeField] private float lifetime = 2;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private async void Start()
    {
        await Awaitable.WaitForSecondsAsync(lifetime);
        Destroy(gameObject);
    }

    public void SetLifetime(float newLifetime)
    {
        lifetime = newLifetime;
    }

    public void SetVelocity(Vector3 force)
    {
        // A velocity change applies instantly, regardless of mass.
        _rigidbody.AddForce(force, ForceMode.VelocityChange);
    }
}
