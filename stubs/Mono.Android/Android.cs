// Stand-in for Android (Mono.Android), not rebuilt: the application context with its raw resources
// (files under res/raw beside the program), the OS version and the Activity/Service types that
// 001 builds on. There is no Android system here to show activities or run services.
using System;
using System.IO;
using System.Linq;

namespace Android.App
{
    public class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }

    public class Activity : Content.Context
    {
        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        public void Finish() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }
}

namespace Android.Content
{
    public class Context
    {
        public string PackageName => "neonatalie.live";
        public Res.Resources Resources { get; } = new Res.Resources();
    }
}

namespace Android.Content.Res
{
    /// <summary>Raw resources are the files in res/raw; an id is 0x7f0a0000 plus the file's place in name order.</summary>
    public class Resources
    {
        private const int RawBase = 0x7f0a0000;
        private static string RawFolder => Path.Combine(AppContext.BaseDirectory, "res", "raw");
        private static string[] RawFiles => Directory.Exists(RawFolder)
            ? Directory.GetFiles(RawFolder).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var index = Array.FindIndex(RawFiles, f => defType == "raw" && Path.GetFileNameWithoutExtension(f) == name);
            return index < 0 ? 0 : RawBase + index;
        }

        public string GetResourceName(int id) => $"{App.Application.Context.PackageName}:raw/{Path.GetFileNameWithoutExtension(RawFile(id))}";

        public Stream OpenRawResource(int id) => File.OpenRead(RawFile(id));

        private static string RawFile(int id)
        {
            var files = RawFiles;
            if (id < RawBase || id - RawBase >= files.Length) throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            return files[id - RawBase];
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public class Bundle { }
}

namespace Android.Util
{
    /// <summary>Android's log; 001 names the namespace only.</summary>
    public static class Log { }
}
