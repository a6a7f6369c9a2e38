/*
 * xUnit tests drive an Example scene through text commands and check what it prints and what
 * Report returns. Run sends Console output to a fresh StringWriter, passes each command to
 * Example.Line and writes the returned line into the same writer, so one string holds both.
 * HoveringFountain uses Run to leave the cursor resting on the Fountain toy. Toy finds a toy by
 * its GameObject name among all Selectables in the scene. The tests share that static scene, so
 * they stay in one class, which xUnit runs one test at a time.
 */
using System;
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class: the engine stand-in's scene is static, so the tests run one at a time.
public class JobTests
{
    /// <summary>
    /// Each call installs a new process-wide writer, so text printed during earlier calls is not in
    /// this result. Line runs before WriteLine, so anything printed while a command is handled
    /// comes before that command's returned line.
    /// </summary>
    static string Run(Example example, params string[] lines)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var line in lines)
            output.WriteLine(example.Line(line));
        return output.ToString();
    }

    /// <summary>
    /// Single throws if no toy or more than one toy has the name, so clones must be looked up with
    /// their suffix, as in Toy("Fountain(Clone)").
    /// </summary>
    static Selectable Toy(string name) => Object.FindObjectsOfType<Selectable>().Single(s => s.gameObject.name == name);

    static Example HoveringFountain()
    {
        var example = new Example();
        // Holding left for 0.54 s moves the cursor onto the Fountain at x -3. The rest with input
        // 0 0 stops the cursor there before the test reads the hover.
        Run(example, "move -1 0", "wait 0.54", "move 0 0", "wait 0.1");
        return example;
    }

    [Fact]
    public void HeldMoveMovesTheCursorByRateTimesTimeTimesScaleAndLettingGoStopsIt()
    {
        var example = new Example();
        Assert.Contains("cursor (1470, 795)", Run(example, "move 1 0.5", "wait 1"));
        // The second run must report the same position as the first, so a full second with input 0
        // 0 must not move the cursor.
        Assert.Contains("cursor (1470, 795)", Run(example, "move 0 0", "wait 1"));
    }

    [Fact]
    public void TheToyUnderTheCursorIsHighlightedUntilTheCursorLeavesIt()
    {
        var example = HoveringFountain();
        Assert.Contains("icon playstation-cross text \"Select\"", example.Report());
        Assert.Contains("Fountain at (-3.00, 0.00, 0.00) facing 0° Highlighted outline green", example.Report());
        // The same 0.5 s push to the right moves the cursor off the Fountain, and the hint falls
        // back to the plain cursor icon with empty text.
        Run(example, "move 1 0", "wait 0.5", "move 0 0", "wait 0.1");
        Assert.Contains("icon cursor text \"\"", example.Report());
        Assert.Contains("Fountain at (-3.00, 0.00, 0.00) facing 0° Unselected outline off", example.Report());
    }

    [Fact]
    public void ConfirmGrabsTheToyWhichFollowsTheCursorUntilConfirmDropsIt()
    {
        var example = HoveringFountain();
        var output = Run(example, "confirm", "move 0 1", "wait 0.2", "move 0 0");
        Assert.Contains("sound event:/ui/big-select", output);
        Assert.Contains("icon grab text \"Move\"", output);
        Assert.Contains("Fountain at (-2.83, 1.11, -0.54) facing 0° Selected outline cyan", output);
        Assert.Contains("sound event:/ui/deselect", Run(example, "confirm", "wait 0.1"));
        // After the drop the toy keeps the place where it was dragged, and it shows Highlighted
        // rather than Unselected because the cursor is still on it.
        Assert.Contains("Fountain at (-2.83, 1.11, -0.54) facing 0° Highlighted outline green", example.Report());
    }

    [Fact]
    public void AToyWithoutAPanelPlaysTheSelectSound()
    {
        // Holding right for 0.54 s moves the cursor onto the Spinner at x 3 instead of the
        // Fountain.
        var output = Run(new Example(), "move 1 0", "wait 0.54", "move 0 0", "wait 0.1", "confirm");
        Assert.Contains("sound event:/ui/select", output);
        Assert.DoesNotContain("big-select", output);
        Assert.Equal(Selectable.SelectionState.Selected, Toy("Spinner").State);
    }

    [Fact]
    public void ThePanelSlidesInUnderTheEditorCanvasItsSlidersSetTheEmitterAndItLeavesOnDrop()
    {
        var example = HoveringFountain();
        // Scale 0.17 at 0.02 s and 1.00 after another 0.4 s, with x going from 1826 to 1660, show
        // the panel sliding and growing into place.
        Assert.Contains("panel EmitterEditor(Clone) at (1826, 540) scale 0.17", Run(example, "confirm", "wait 0.02"));
        Assert.Equal("EditorCanvas", Object.FindObjectsOfType<PlayModeEditor>().Single().transform.parent.gameObject.tag);
        Assert.Contains("panel EmitterEditor(Clone) at (1660, 540) scale 1.00", Run(example, "wait 0.4"));

        Run(example, "slider SpawnRate 20", "slider Momentum 0.5", "slider Lifetime 0.5", "wait 2.5");
        var particles = Object.FindObjectsOfType<Particle>();
        // 20 spawns a second with a 0.5 s lifetime leave about 20 × 0.5 = 10 particles alive, and
        // the range of 9 to 11 allows for frame timing.
        Assert.InRange(particles.Length, 9, 11);
        // With momentum 0.5, no particle may rise more than 0.02 above the fountain.
        Assert.All(particles, p => Assert.True(p.transform.position.y < Toy("Fountain").transform.position.y + 0.02f));

        Run(example, "confirm", "wait 0.4");
        Assert.DoesNotContain("panel", example.Report());
    }

    [Fact]
    public void TheToyboxSlidesInDropsTheDraggedToyOutlinesTheHoveredItemAndSlidesOut()
    {
        var example = HoveringFountain();
        // Confirm grabs the Fountain, so opening the toybox must drop it. From the Fountain at x
        // -3, holding 1 -1 for 0.54 s moves the cursor 3 right and 3 down, onto the Spinner item
        // at (0, -3, 0).
        var output = Run(example, "confirm", "toybox", "wait 0.4", "move 1 -1", "wait 0.54", "move 0 0", "wait 0.1");
        Assert.Contains("sound event:/ui/toybox-open", output);
        var report = example.Report();
        Assert.Contains("mode ToyboxMenu", report);
        Assert.Contains("Fountain at (-2.85, 0.00, -0.48) facing 0° Unselected outline off", report);
        Assert.Contains("Spinner item at (0.00, -3.00, 0.00) facing 0° Highlighted outline green", report);
        Assert.Contains("Fountain item at (-3.00, -3.00, 0.00) facing 0° Unselected outline off", report);
        Assert.Contains("toybox shown y -720", report);
        Assert.Contains("sound event:/ui/toybox-close", Run(example, "toybox", "wait 0.4"));
        Assert.Contains("toybox hidden y -1600", example.Report());
        Assert.Contains("mode Sandbox", example.Report());
    }

    [Fact]
    public void TheToyboxOpensAndClosesWithItsSoundsUnset()
    {
        var example = new Example();
        // Both toybox sounds are set to default EventReference values, so opening and closing must
        // still work with no sound assigned.
        Example.Set(example.Toybox, ("open", default(EventReference)), ("close", default(EventReference)));
        Assert.Contains("toybox shown y -720", Run(example, "toybox", "wait 0.4"));
        Assert.Contains("mode ToyboxMenu", example.Report());
        Assert.Contains("toybox hidden y -1600", Run(example, "toybox", "wait 0.4"));
        Assert.Contains("mode Sandbox", example.Report());
    }

    [Fact]
    public void ConfirmInTheToyboxSpawnsTheChosenToyAtTheOriginThatCanBeGrabbedAndEmits()
    {
        var example = new Example();
        // Holding -1 -1 for 0.54 s puts the cursor on the Fountain item at (-3, -3, 0). Confirm
        // then spawns a clone and closes the toybox.
        Run(example, "toybox", "move -1 -1", "wait 0.54", "move 0 0", "confirm");
        Assert.Contains("toy Fountain(Clone) at (0.00, 0.00, 0.00) facing 0°", example.Report());
        Assert.Contains("toybox hidden", example.Report());
        Assert.Contains("mode Sandbox", example.Report());
        Assert.Equal(Vector3.one, Toy("Fountain(Clone)").transform.localScale);
        // The opposite push for the same time brings the cursor back to the origin, where the
        // clone was spawned.
        Run(example, "move 1 1", "wait 0.54", "move 0 0", "wait 0.1", "confirm");
        Assert.Equal(Selectable.SelectionState.Selected, Toy("Fountain(Clone)").State);
        Assert.Contains(Object.FindObjectsOfType<Particle>(), p => MathF.Abs(p.transform.position.x) < 0.2f);
    }

    [Fact]
    public void TheEmitterPushesAParticleUpEveryHalfSecondAndEachDiesAfterItsLifetime()
    {
        var example = new Example();
        Run(example, "wait 0.52");
        var particle = Object.FindObjectsOfType<Particle>().Single();
        Assert.Equal(new Vector3(-3, 0, 0), particle.transform.position);
        // At 0.52 s exactly one particle exists, still at the emitter at (-3, 0, 0), with an
        // upward speed of 4.6.
        Assert.Equal(4.6f, particle.GetComponent<Rigidbody>().velocity.y, 3);
        Run(example, "wait 3");
        // Once 3 s have passed, births every 0.5 s balance deaths, so every 0.33 s report shows 4
        // or 5 particles.
        for (int i = 0; i < 10; i++)
            Assert.Matches("particles [45]\n", Run(example, "wait 0.33"));
    }

    [Fact]
    public void TheRotatorTurnsRotationsPerSecondTimes360DegreesASecond()
    {
        var example = new Example();
        // Each second adds 90°, that is 0.25 rotations a second × 360, so the Spinner faces 90°
        // after one second and 180° after two.
        Assert.Contains("Spinner at (3.00, 0.00, 0.00) facing 90°", Run(example, "wait 1"));
        Assert.Contains("Spinner at (3.00, 0.00, 0.00) facing 180°", Run(example, "wait 1"));
    }

    [Fact]
    public void ParticlesThroughTheInstrumentStartItsCollideStayAndExitEvents()
    {
        var output = Run(new Example(), "wait 1.5");
        // IndexOf finds the first time each sound plays. Requiring hit >= 0 and hit < ring < fade
        // means all three sounds play, in collide, stay and exit order.
        int hit = output.IndexOf("sound event:/bell/hit"), ring = output.IndexOf("sound event:/bell/ring"), fade = output.IndexOf("sound event:/bell/fade");
        Assert.True(hit >= 0 && hit < ring && ring < fade, output);
    }

    [Fact]
    public void TheInstrumentIgnoresObjectsNotTaggedParticleAndSkipsUnsetEvents()
    {
        var example = new Example();
        // Particles spawned from the retagged prefab no longer carry the Particle tag, so the Bell
        // must stay silent.
        example.ParticlePrefab.gameObject.tag = "Untagged";
        Assert.DoesNotContain("sound", Run(example, "wait 1.5"));

        example = new Example();
        // Only the stay event is cleared. The exit sound, fade, must still play while the stay
        // sound, ring, is skipped.
        Example.Set(Toy("Bell").GetComponent<SoundInstrument>(), ("onStay", default(EventReference)));
        var output = Run(example, "wait 1.5");
        Assert.Contains("sound event:/bell/fade", output);
        Assert.DoesNotContain("bell/ring", output);
    }

    [Fact]
    public void TheHintsFollowTheDeviceOfTheLastEventThatChangedAControl()
    {
        var example = new Example();
        void Shows(string set, params string[] lines)
        {
            Run(example, lines);
            // Every hint sprite name must start with the device prefix, for example "keyboard" or
            // "playstation".
            Assert.All(example.Hints, hint => Assert.StartsWith(set, hint.sprite.name));
        }
        // Switching to the pad and then sending move 0 0 changes no control, so the hints stay on
        // the keyboard set. A pad confirm switches them, and a keyboard toybox switches them back.
        Shows("keyboard", "pad", "move 0 0");
        Shows("playstation", "confirm");
        Shows("playstation", "keyboard", "wait 0.1");
        Shows("keyboard", "toybox");
    }
}
