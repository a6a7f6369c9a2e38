// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the player loop that
// drives the scripts' messages by name, on plain data. Nothing is drawn; no engine is rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class RequireComponent : Attribute
{
    public RequireComponent(params Type[] types) { }
}

/// <summary>
/// Base of every engine object; a destroyed one compares equal to null and tests false.
/// </summary>
public class Object
{
    public string name;
    internal bool _destroyed;

    public static implicit operator bool(Object o) => o is not null && !o._destroyed;
    public static bool operator ==(Object a, Object b) => a is null || b is null ? !(a ?? b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        Clone(original, null, (position, rotation));

    /// <summary>
    /// The object and its children go at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj) => PlayerLoop._dying.Add((GameObject)obj);

    public static T[] FindObjectsOfType<T>() where T : Object =>
        PlayerLoop._objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().ToArray();

    /// <summary>
    /// Clones the whole object with its children; fields that pointed inside the original point at the
    /// clone's parts. Serialized fields (public or [SerializeField]) are copied, as Unity's are.
    /// </summary>
    static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? place) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        var root = CloneTree(original as GameObject ?? (original as Component).gameObject, map);
        root.name += "(Clone)";
        foreach (var (from, to) in map)
            for (var type = from.GetType(); from is Component && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        var value = field.GetValue(from);
                        field.SetValue(to, value is Object o && map.TryGetValue(o, out var inside) ? inside : value);
                    }
        root.transform.parent = parent;
        if (place is (var position, var rotation))
            (root.transform.position, root.transform.rotation) = (position, rotation);
        if (PlayerLoop._running)
            foreach (var behaviour in map.Values.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
                PlayerLoop.Wake(behaviour);
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
    {
        var clone = new GameObject(original.name, original.transform.GetType())
            { tag = original.tag, layer = original.layer, _active = original._active };
        map[original] = clone;
        map[original.transform] = clone.transform;
        foreach (var component in original._components.Skip(1))
            map[component] = clone.Add((Component)Activator.CreateInstance(component.GetType()));
        foreach (var child in original.transform._children)
            CloneTree(child.gameObject, map).transform.parent = clone.transform;
        return clone;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> _components = new();
    internal bool _active = true;
    public string tag = "Untagged";
    public int layer;

    /// <summary>
    /// A UI object is made with typeof(RectTransform), which becomes its transform.
    /// </summary>
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        PlayerLoop._objects.Add(this);
    }

    public Transform transform => (Transform)_components[0];
    public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => _active = value;
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string value) => tag == value;

    public static GameObject FindGameObjectWithTag(string value) =>
        PlayerLoop._objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == value);

    internal Component Add(Component component)
    {
        component.gameObject = this;
        _components.Add(component);
        return component;
    }
}

public class Component : Object
{
    internal bool _awoken, _started;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour { }

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    internal readonly List<Transform> _children = new();
    Transform _parent;

    public Transform parent
    {
        get => _parent;
        set
        {
            _parent?._children.Remove(this);
            _parent = value;
            value?._children.Add(this);
        }
    }

    /// <summary>
    /// Parents move their children; a parent's turn and scale are not composed, as no caller reads a child of a turned or scaled one.
    /// </summary>
    public Vector3 position
    {
        get => _parent is null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent is null ? value : value - _parent.position;
    }

    public Vector3 up => rotation * new Vector3(0, 1, 0);

    public void Rotate(Vector3 axis, float angle) => rotation *= Quaternion.AngleAxis(angle, axis);
}

public class RectTransform : Transform { }

public class Sprite : Object { }

public static class Time
{
    public static float deltaTime => PlayerLoop.Step;
    public static float fixedDeltaTime => PlayerLoop.Step;
    public static float time => PlayerLoop._frame * PlayerLoop.Step;
}

public class Awaitable
{
    /// <summary>
    /// Finishes on the first frame at or past the time.
    /// </summary>
    public static Task WaitForSecondsAsync(float seconds)
    {
        float end = Time.time + seconds;
        return PlayerLoop.Until(() => Time.time >= end - 1e-4f);
    }
}

/// <summary>
/// The host's frame: Awake and OnEnable when first met, the frame's input, Start, one fixed step
/// (FixedUpdate, then physics), Update, waits and tweens, the await continuations, then destroys.
/// Continuations resume here, inside the frame, as Unity's synchronization context does.
/// </summary>
public static class PlayerLoop
{
    public const float Step = 0.02f;
    internal static readonly List<GameObject> _objects = new();
    internal static readonly HashSet<GameObject> _dying = new();
    internal static int _frame;
    internal static bool _running;
    static readonly List<(Func<bool> done, TaskCompletionSource source)> _waits = new();
    static readonly Queue<(SendOrPostCallback call, object state)> _posted = new();
    static readonly Context _context = new();

    class Context : SynchronizationContext
    {
        public override void Post(SendOrPostCallback call, object state) => _posted.Enqueue((call, state));
    }

    /// <summary>
    /// Destroys the whole scene, so a new one can be built.
    /// </summary>
    public static void Reset()
    {
        foreach (var g in _objects.ToArray())
            Kill(g);
        (_frame, _running) = (0, false);
        _waits.Clear();
        _posted.Clear();
        _dying.Clear();
        Physics._contacts.Clear();
    }

    public static void Frame(Action input = null)
    {
        var outer = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(_context);
        (_running, _frame) = (true, _frame + 1);
        foreach (var b in Behaviours().Where(b => !b._awoken))
            Wake(b);
        Guard(input);
        foreach (var b in Behaviours().Where(b => !b._started))
        {
            b._started = true;
            Call(b, "Start");
        }
        foreach (var b in Behaviours())
            Call(b, "FixedUpdate");
        Physics.Simulate();
        foreach (var b in Behaviours())
            Call(b, "Update");
        foreach (var wait in _waits.ToArray())
            if (wait.done())
            {
                _waits.Remove(wait);
                wait.source.SetResult();
            }
        while (_posted.TryDequeue(out var post))
            Guard(() => post.call(post.state));
        foreach (var g in _dying)
            Kill(g);
        _dying.Clear();
        _running = false;
        SynchronizationContext.SetSynchronizationContext(outer);
    }

    /// <summary>
    /// A task that finishes in the first frame whose check says done; the check runs once a frame.
    /// </summary>
    internal static Task Until(Func<bool> done)
    {
        var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _waits.Add((done, source));
        return source.Task;
    }

    internal static void Wake(MonoBehaviour b)
    {
        b._awoken = true;
        Call(b, "Awake");
        Call(b, "OnEnable");
    }

    internal static void Call(Component c, string message, params object[] args) =>
        Guard(() => c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args));

    static MonoBehaviour[] Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

    /// <summary>
    /// A script's exception is logged and the frame goes on, as in Unity.
    /// </summary>
    static void Guard(Action action)
    {
        try { action?.Invoke(); }
        catch (Exception e) { Console.Error.WriteLine(e is TargetInvocationException { InnerException: { } inner } ? inner : e); }
    }

    static void Kill(GameObject g)
    {
        if (g._destroyed)
            return;
        foreach (var child in g.transform._children.ToArray())
            Kill(child.gameObject);
        foreach (var b in g._components.OfType<MonoBehaviour>().Where(b => b._awoken && g.activeInHierarchy))
            Call(b, "OnDisable");
        g._destroyed = true;
        g._components.ForEach(c => c._destroyed = true);
        g.transform.parent = null;
        _objects.Remove(g);
    }
}
