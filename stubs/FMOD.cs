// Stand-in for FMOD for Unity (FMODUnity): no audio engine; starting an event writes "sound <path>" to
// standard output, the stand-in's speaker.
using System;

namespace FMODUnity;

public struct EventReference
{
    public string Path;
    public bool IsNull => string.IsNullOrEmpty(Path);
}

public class EventInstance
{
    readonly string _path;

    internal EventInstance(string path) => _path = path;

    public void start() => Console.WriteLine("sound " + _path);
}

public static class RuntimeManager
{
    public static EventInstance CreateInstance(EventReference reference) => new(reference.Path);
}
