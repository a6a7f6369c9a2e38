/*
 * Spins the object about its local axis at a set number of turns per second, in physics steps.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField] private float rotationsPerSecond = 2;
    [SerializeField] private Vector3 axis;

    private void FixedUpdate()
    {
        transform.Rotate(axis, rotationsPerSecond * 360f * Time.fixedDeltaTime);
    }
}
