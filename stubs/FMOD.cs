// Stand-in for FMOD for Unity (FMODUnity): no audio engine; playing an event writes "sound <path>" to
// standard output, the stand-in's speaker.
using System;

namespace FMODUnity;

public struct EventReference
{
    public string Path;
    public bool IsNull => string.IsNullOrEmpty(Path);
}

public static class RuntimeManager
{
    /// <summary>
    /// Plays the event once: its instance is started and released, so the engine frees it when it ends.
    /// </summary>
    public static void PlayOneShot(EventReference reference) => Console.WriteLine("sound " + reference.Path);
}
