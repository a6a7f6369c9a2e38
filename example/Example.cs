// The start: does the host's part. It builds the game's scene in code, setting serialized fields as Unity's
// scene loading would, runs the player loop, and turns typed lines into input actions and device events.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds and owns the scene; each Line call feeds one command in and advances the player loop by
/// whole frames, and Report reads the resulting state back as text.
/// </summary>
public class Example
{
    /// <summary>
    /// These layer numbers become the bit masks handed to the cursor: layer 3 gives mask 8 and
    /// layer 6 gives 64. Report also uses MoveableLayer to tell world toys from toybox items.
    /// </summary>
    const int MoveableLayer = 3, ToyboxLayer = 6;
    /// <summary>
    /// Each name yields a hint image and, lower-cased, the display's field names: "Zoom" sets
    /// zoomImage, keyboardZoom and playstationZoom. This order is the order of hints in Report.
    /// </summary>
    static readonly string[] HintNames = { "Cursor", "Camera", "Zoom", "Select", "Toybox" };

    public readonly CursorBehaviour Cursor;
    public readonly Toybox Toybox;
    public readonly Particle ParticlePrefab;
    public readonly Image[] Hints;
    readonly TMP_Text _cursorText;
    /// <summary>
    /// The pad and keyboard commands switch which of these sends the state events. Both get the
    /// same four-value row: move x, move y, confirm, toybox.
    /// </summary>
    readonly InputDevice _keyboard = new Keyboard(), _pad = new DualSenseGamepadHID();
    InputDevice _device;
    /// <summary>
    /// The move is kept between lines, because every first frame's state event repeats it. A held
    /// (1, 0) therefore stays held through later confirm or wait lines until a new move line
    /// replaces it.
    /// </summary>
    Vector2 _move;

    /// <summary>
    /// Reads commands until standard input ends and writes one report or unknown-line message for
    /// each. Sounds played during the frames print before that line's report.
    /// </summary>
    public static void Main()
    {
        var example = new Example();
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(example.Line(line));
    }

    public Example()
    {
        // Clears any earlier scene, so a second Example starts at frame 0 with no leftover
        // objects.
        PlayerLoop.Reset();
        // With this culture, float.Parse in Line and the number formats in Report use a dot as the
        // decimal separator, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        _device = _keyboard;
        // The camera has no turn, so it looks along +z from z -10 toward the toys at z 0.
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        // (960, 540) is the centre of the stub camera's 1920x1080 screen. UI children are placed
        // relative to it.
        var canvas = Ui("Canvas", null, new Vector3(960, 540, 0)).transform;
        var cursorImage = Add<Image>(Ui("Cursor", canvas));
        cursorImage.sprite = Sprite("cursor");
        _cursorText = Add<TMP_Text>(Ui("CursorText", cursorImage.transform));
        var display = Add<ControlsDisplay>(Ui("Hints", canvas));
        Hints = HintNames.Select(hint =>
        {
            var image = Add<Image>(Ui(hint + "Hint", display.transform));
            image.sprite = Sprite("keyboard-" + hint);
            Set(display, (hint.ToLower() + "Image", image), ("playstation" + hint, Sprite("playstation-" + hint)), ("keyboard" + hint, image.sprite));
            return image;
        }).ToArray();
        Toybox = Add<Toybox>(Ui("Toybox", canvas), ("open", Sound("ui/toybox-open")), ("close", Sound("ui/toybox-close")));

        var editorCanvas = Ui("EditorCanvas", null, new Vector3(960, 540, 0));
        editorCanvas.tag = "EditorCanvas";
        var sounds = Add<UISounds>(editorCanvas, ("select", Sound("ui/select")), ("bigSelect", Sound("ui/big-select")), ("deselect", Sound("ui/deselect")));
        var editor = Add<ObjectEditor>(editorCanvas, ("uiSounds", sounds));
        Cursor = Add<CursorBehaviour>(cursorImage.gameObject, ("cursor", cursorImage), ("moveScale", 500f), ("editor", editor), ("toybox", Toybox),
            ("moveableMask", (LayerMask)(1 << MoveableLayer)), ("toyboxMask", (LayerMask)(1 << ToyboxLayer)),
            ("cursorSprite", cursorImage), ("cursorText", _cursorText), ("cursorIcon", cursorImage.sprite),
            ("playstationButton", Sprite("playstation-cross")), ("grabIcon", Sprite("grab")));
        // The editor and cursor refer to each other, so the editor's field can be set only once
        // the cursor exists.
        Set(editor, ("cursor", Cursor));

        // The prefabs wait on an inactive shelf; only their clones run.
        var shelf = new GameObject("Prefabs");
        shelf.SetActive(false);
        // Layer 0 is outside both masks handed to the cursor.
        var particle = Body("Particle", shelf.transform, 0, 0.1f);
        particle.tag = "Particle";
        // Only particles carry a Rigidbody, and the stub physics sends collision messages only for
        // pairs with a body. The bell's sounds can therefore come only from particles touching it.
        particle.AddComponent<Rigidbody>();
        ParticlePrefab = particle.AddComponent<Particle>();
        var panel = Ui("EmitterEditor", shelf.transform, new Vector3(700, 0, 0));
        // The panel starts at scale zero and is invisible until something scales it; Report prints
        // its scale.
        panel.transform.localScale = Vector3.zero;
        Add<EmitterEditor>(panel, ("_spawnRate", Slider(panel, "SpawnRate")), ("_momentum", Slider(panel, "Momentum")), ("_lifetime", Slider(panel, "Lifetime")));
        // The panel is not inside the fountain's tree, so Instantiate does not remap this field.
        // Every fountain clone keeps pointing at the shelf's panel.
        var fountain = Toy("Fountain", shelf.transform, MoveableLayer, ("playModeEditor", panel.GetComponent<EmitterEditor>()));
        Add<Emitter>(fountain, ("particlePrefab", ParticlePrefab), ("emissionRate", 2f), ("strength", 4.6f), ("lifetime", 2f));
        var spinner = Toy("Spinner", shelf.transform, MoveableLayer);
        Add<Rotator>(spinner, ("rotationsPerSecond", 0.25f), ("axis", new Vector3(0, 1, 0)));
        var bell = Toy("Bell", shelf.transform, MoveableLayer);
        Add<SoundInstrument>(bell, ("onCollide", Sound("bell/hit")), ("onStay", Sound("bell/ring")), ("onExit", Sound("bell/fade")));

        // The world: one of each toy, the bell where the fountain's particles pass; the toybox holds one
        // item a toy, the first chosen.
        var toys = new[] { (fountain, new Vector3(-3, 0, 0)), (spinner, new Vector3(3, 0, 0)), (bell, new Vector3(-3, 1.5f, 0)) };
        foreach (var (prefab, at) in toys)
        {
            // The loop is not running yet, so the clone is not woken here; Awake and OnEnable come
            // in the first Frame.
            var toy = Object.Instantiate(prefab);
            // Instantiate appends "(Clone)" to the name; resetting it keeps Report showing
            // "Fountain".
            toy.name = prefab.name;
            toy.transform.position = at;
            toy.GetComponent<Selectable>().cursor = Cursor;
        }
        // x = 3i - 3 places the three items at -3, 0 and 3 in a row at y -3.
        foreach (var (prefab, x) in toys.Select((toy, i) => (toy.Item1, 3 * i - 3)))
        {
            // Items are built fresh rather than cloned, so no "(Clone)" suffix appears. Their
            // worldPrefab points at the shelf's prefab.
            var item = Toy(prefab.name + " item", null, ToyboxLayer, ("worldPrefab", prefab), ("cursor", Cursor));
            item.transform.position = new Vector3(x, -3, 0);
            Toybox.item ??= item.GetComponent<Selectable>();
        }
    }

    /// <summary>
    /// Runs one typed line through at least one frame and says what a player would see, or that it
    /// doesn't know the line.
    /// </summary>
    public string Line(string line)
    {
        // The appended "" keeps short lines safe to read. An empty line falls to default and is
        // reported as unknown. "move 1" becomes [move, 1, ""], so Number(2) fails to parse "" and
        // is also reported as unknown.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        float Number(int i) => float.Parse(words[i]);
        int frames = 1;
        // Confirm and toybox are pressed only in this line's first state event. The next line's
        // event sends them as 0.
        bool confirm = words[0] == "confirm", toybox = words[0] == "toybox";
        Action action = null;
        try
        {
            switch (words[0])
            {
                case "move":
                    _move = new Vector2(Number(1), Number(2));
                    // performed is false for a (0, 0) move, as when a stick is let go.
                    action = () => Cursor.OnMove(new InputAction.CallbackContext(_move, _move != default));
                    break;
                case "confirm":
                    action = () => Cursor.OnConfirm(new InputAction.CallbackContext(1f, true));
                    break;
                case "toybox":
                    action = () => Cursor.OnToybox(new InputAction.CallbackContext(1f, true));
                    break;
                case "slider":
                    var value = Number(2);
                    // The number is parsed now, so a bad value is rejected before any frame runs.
                    // The name is matched at frame time against active sliders only, so sliders
                    // under the inactive shelf are never found.
                    action = () => Array.ForEach(Object.FindObjectsOfType<Slider>(), s => { if (s.gameObject.name == words[1]) s.value = value; });
                    break;
                case "keyboard" or "pad":
                    _device = words[0] == "pad" ? _pad : _keyboard;
                    break;
                case "wait":
                    // Seconds become frames at 0.02 s each: "wait 1" runs 50 frames, and "wait 0"
                    // still runs one.
                    frames = Math.Max(1, (int)MathF.Round(Number(1) / Time.deltaTime));
                    break;
                default:
                    // Unknown commands share the parse-failure path, so both give the unknown-line
                    // reply.
                    throw new FormatException();
            }
        }
        catch (FormatException)
        {
            return "unknown line: " + line;
        }
        // The input runs after Awake and before Start. Listeners on onEvent see the new row before
        // the cursor's callback runs.
        PlayerLoop.Frame(() =>
        {
            InputSystem.QueueStateEvent(_device, _move.x, _move.y, confirm ? 1 : 0, toybox ? 1 : 0);
            action?.Invoke();
        });
        // Later frames send no state event, so the device keeps the last row.
        for (int i = 1; i < frames; i++)
            PlayerLoop.Frame();
        return Report();
    }

    public string Report()
    {
        var cursor = Cursor.GetComponent<RectTransform>().position;
        // cursorMode is read by reflection, so it works whatever that field's access.
        var report = new StringBuilder($"cursor ({cursor.x:0}, {cursor.y:0}) icon {Cursor.GetComponent<Image>().sprite.name} text \"{_cursorText.text}\" mode {Field(Cursor, "cursorMode").GetValue(Cursor)}\n");
        // The toybox's items are seen only while it is shown.
        foreach (var toy in Object.FindObjectsOfType<Selectable>().Where(s => Toybox.Shown || s.gameObject.layer == MoveableLayer))
        {
            var (at, outline, facing) = (toy.transform.position, toy.GetComponent<OutlineFx.OutlineFx>(), toy.transform.rotation * new Vector3(0, 0, 1));
            // Any enabled colour other than green is reported as cyan.
            var colour = !outline.enabled ? "off" : outline.Color == Color.green ? "green" : "cyan";
            // The heading is the yaw of the forward vector in 0 to 360 degrees. A +90° turn about
            // y maps (0, 0, 1) to (1, 0, 0), and Atan2(1, 0) prints 90. A -90° turn prints 270.
            report.Append($"toy {toy.gameObject.name} at ({at.x:0.00}, {at.y:0.00}, {at.z:0.00}) facing {(MathF.Atan2(facing.x, facing.z) * 180 / MathF.PI + 360) % 360:0}° {toy.State} outline {colour}\n");
        }
        report.Append($"toybox {(Toybox.Shown ? "shown" : "hidden")} y {Toybox.transform.localPosition.y:0}\n");
        // Only panels in the active hierarchy are listed, so the shelf's panel stays out.
        foreach (var panel in Object.FindObjectsOfType<PlayModeEditor>().Select(p => p.transform))
            report.Append($"panel {panel.gameObject.name} at ({panel.position.x:0}, {panel.position.y:0}) scale {panel.localScale.x:0.00}\n");
        // Only active particles count, so the shelf's prefab is never included.
        report.Append($"particles {Object.FindObjectsOfType<Particle>().Length}\n");
        return report.Append("hints " + string.Join(" ", Hints.Select(h => h.sprite.name))).ToString();
    }

    /// <summary>
    /// Sets serialized fields by name, as a scene file would.
    /// </summary>
    public static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            Field(component, field).SetValue(component, value);
        return component;
    }

    /// <summary>
    /// GetField with NonPublic does not return private fields declared on base classes, so only the
    /// runtime type's own private fields can be set.
    /// </summary>
    static FieldInfo Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    static T Add<T>(GameObject g, params (string, object)[] fields) where T : Component, new() => Set(g.AddComponent<T>(), fields);

    /// <summary>
    /// A sprite is just a name; Report prints these names.
    /// </summary>
    static Sprite Sprite(string name) => new() { name = name };

    /// <summary>
    /// Every path gets the "event:/" prefix, which the stub prints when the sound plays.
    /// </summary>
    static EventReference Sound(string path) => new() { Path = "event:/" + path };

    /// <summary>
    /// The position is local to the parent, or world when parent is null.
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector3 at = default)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.parent = parent;
        g.transform.localPosition = at;
        return g;
    }

    static Slider Slider(GameObject panel, string name) => Ui(name, panel.transform).AddComponent<Slider>();

    static GameObject Body(string name, Transform parent, int layer, float radius)
    {
        var g = new GameObject(name) { layer = layer };
        g.transform.parent = parent;
        g.AddComponent<SphereCollider>().radius = radius;
        return g;
    }

    static GameObject Toy(string name, Transform parent, int layer, params (string, object)[] fields)
    {
        var toy = Body(name, parent, layer, 0.5f);
        // The OutlineFx is added here and appended as "outline" after the caller's fields.
        Add<Selectable>(toy, fields.Append(("outline", toy.AddComponent<OutlineFx.OutlineFx>())).ToArray());
        return toy;
    }
}
