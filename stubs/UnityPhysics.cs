// Stand-in for Unity's math types, camera and physics (UnityEngine): vectors and quaternions, a perspective
// camera on a fixed 1920x1080 screen, sphere colliders, raycasts, gravity and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public record struct Vector2(float x, float y);

/// <summary>
/// Equality here is exact, field by field, as a record's is. Unity's == on Vector3 counts vectors
/// within a tiny distance as equal.
/// </summary>
public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
    public static Vector3 one => new(1, 1, 1);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    /// <summary>
    /// A zero vector gives NaN components here, whereas Unity's normalized returns zero.
    /// </summary>
    public Vector3 normalized => this * (1 / magnitude);

    public override string ToString() => $"({x}, {y}, {z})";
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float k) => new(a.x * k, a.y * k, a.z * k);
    public static Vector3 operator *(float k, Vector3 a) => a * k;
}

public record struct Quaternion(float x, float y, float z, float w)
{
    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        var half = angle * MathF.PI / 360;
        var a = axis.normalized * MathF.Sin(half);
        return new(a.x, a.y, a.z, MathF.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(r.x, r.y, r.z);
    }
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color green => new(0, 1, 0, 1);
    public static Color cyan => new(0, 1, 1, 1);
}

public record struct Ray(Vector3 origin, Vector3 direction);

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}

public class Camera : Behaviour
{
    /// <summary>
    /// The screen size is fixed here, whereas Unity uses the real screen, and the field of view
    /// cannot be changed.
    /// </summary>
    const float FieldOfView = 60, Width = 1920, Height = 1080;

    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    public Ray ScreenPointToRay(Vector3 point)
    {
        var k = MathF.Tan(FieldOfView * MathF.PI / 360) / (Height / 2);
        var direction = new Vector3((point.x - Width / 2) * k, (point.y - Height / 2) * k, 1);
        return new Ray(transform.position, (transform.rotation * direction).normalized);
    }
}

public class Collider : Component { }

public class SphereCollider : Collider
{
    public float radius = 0.5f;
}

public enum ForceMode { VelocityChange }

public class Rigidbody : Component
{
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
}

public class Collision
{
    public GameObject gameObject { get; internal set; }
}

public struct RaycastHit
{
    public Collider collider { get; internal set; }
    public float distance { get; internal set; }
}

public static class Physics
{
    internal static HashSet<(SphereCollider, SphereCollider)> _contacts = new();

    /// <summary>
    /// The nearest sphere on the mask's layers that the ray enters within the distance.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
    {
        hit = default;
        direction = direction.normalized;
        foreach (var sphere in Object.FindObjectsOfType<SphereCollider>())
        {
            var toCentre = sphere.transform.position - origin;
            float along = Vector3.Dot(toCentre, direction);
            float square = along * along - Vector3.Dot(toCentre, toCentre) + sphere.radius * sphere.radius;
            float distance = along - MathF.Sqrt(square);
            if ((layerMask & 1 << sphere.gameObject.layer) == 0 || square < 0 || distance < 0 || distance > maxDistance
                || hit.collider && distance >= hit.distance)
                continue;
            hit = new RaycastHit { collider = sphere, distance = distance };
        }
        return hit.collider;
    }

    /// <summary>
    /// One fixed step: bodies fall under gravity and move; overlapping spheres, one at least with a
    /// body, get OnCollisionEnter, then OnCollisionStay, then OnCollisionExit once apart. Bodies pass
    /// through each other.
    /// </summary>
    internal static void Simulate()
    {
        // Bodies only fall and move; unlike Unity, overlapping colliders are never pushed apart.
        foreach (var body in Object.FindObjectsOfType<Rigidbody>())
        {
            body.velocity += new Vector3(0, -9.81f, 0) * Time.fixedDeltaTime;
            body.transform.position += body.velocity * Time.fixedDeltaTime;
        }
        var spheres = Object.FindObjectsOfType<SphereCollider>();
        var touching = new HashSet<(SphereCollider, SphereCollider)>();
        for (int i = 0; i < spheres.Length; i++)
            for (int j = i + 1; j < spheres.Length; j++)
            {
                var pair = (spheres[i], spheres[j]);
                if ((pair.Item1.GetComponent<Rigidbody>() || pair.Item2.GetComponent<Rigidbody>())
                    && (pair.Item1.transform.position - pair.Item2.transform.position).magnitude < pair.Item1.radius + pair.Item2.radius)
                {
                    touching.Add(pair);
                    Send(pair, _contacts.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter");
                }
            }
        foreach (var pair in _contacts)
            if (!touching.Contains(pair) && pair.Item1 && pair.Item2)
                Send(pair, "OnCollisionExit");
        _contacts = touching;
    }

    static void Send((SphereCollider, SphereCollider) pair, string message)
    {
        foreach (var (to, from) in new[] { pair, (pair.Item2, pair.Item1) })
            foreach (var c in to.gameObject._components.ToArray())
                PlayerLoop.Call(c, message, new Collision { gameObject = from.gameObject });
    }
}
