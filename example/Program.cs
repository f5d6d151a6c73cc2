// Does the part of the library's callers: a .NET caller of the stencil helpers and the image core,
// and the host application that loads the add-in by its ProgId.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Recar2;
using Recar2.AddIn;
using Recar2.Com;
using Recar2.Utility;

internal static class Program
{
    private sealed class Connection : IAsyncEvent, IStatusLine
    {
        private int _depth;

        public void SetEventBufferDepth(int lDepth) { _depth = lDepth; Console.WriteLine("  host: event buffer depth {0}", lDepth); }
        public void GetEventBufferDepth(ref int plDepth) { plDepth = _depth; }
        public void ExternalEvent(string bstrSource, string bstrMessage, string bstrData) { Console.WriteLine("  host: event {0}: {1}: {2}", bstrSource, bstrMessage, bstrData); }
        public void CleanBuffer() { }
        public void SetStatusLine(string bstrStatusLine) { Console.WriteLine("  host: status line \"{0}\"", bstrStatusLine); }
        public void ResetStatusLine() { }
    }

    private static void Try(string step, Action action)
    {
        try
        {
            action();
            Console.WriteLine("  {0}: done", step);
        }
        catch (Exception e)
        {
            Console.WriteLine("  {0}: refused, {1}: {2}", step, e.GetType().Name, e.Message);
        }
    }

    private static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Recar2.Example.exe <folder> [--setup]");
            return 2;
        }
        var folder = Path.GetFullPath(args[0]);

        Console.WriteLine("1. Stencil samples");
        var stencils = Path.Combine(folder, "stencils");
        new StencilsImagesCreater().SaveImages(stencils);
        var samples = Directory.GetFiles(stencils, "*.png", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        foreach (var file in samples)
            Console.WriteLine("  {0}", file);

        Console.WriteLine("2. Image core");
        using (var core = new ImageCore(new ImageCoreInitializationParameters
        {
            ConfigFilename = Path.Combine(folder, "recar2.cfg"),
            LogDirectory = Path.Combine(folder, "logs"),
        }))
        {
            Console.WriteLine("  Version: {0}", core.Version);
            Console.WriteLine("  FullVersion: {0}", core.FullVersion);
            Console.WriteLine("  LicenseInfo: {0}", core.LicenseInfo);
            foreach (var model in core.Settings.Models)
                Console.WriteLine("  model {0}{1}: {2}", model.Id, model.IsUsed ? "" : " (not in use)",
                    string.Join(", ", model.Stencils.Select(s => s.Id + " " + s.Description.Sample + (s.IsUsed ? "" : " (not in use)"))));
            Try("SaveSettings to " + Path.Combine(folder, "recar2.cfg"), core.SaveSettings);
            Try("Initialize", core.Initialize);
            Try("ProcessImage " + samples[0], () => Console.WriteLine("  plates: {0}", string.Join(", ", core.ProcessImage(samples[0]))));
            if (args.Contains("--setup"))
                Console.WriteLine("  setup dialog: {0}", core.ShowSetupForm());
        }

        Console.WriteLine("3. Host application");
        var type = typeof(BaseCore).Assembly.GetTypes().Single(t =>
            t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == "AddIn.RecarKernel1CInterop"));
        Console.WriteLine("  CreateObject(\"AddIn.RecarKernel1CInterop\"): {0}", type.FullName);
        var addIn = (IInitDone)Activator.CreateInstance(type);
        addIn.Init(new Connection());
        var info = new object[1];
        addIn.GetInfo(ref info);
        Console.WriteLine("  GetInfo: {0}", info[0]);
        var videoCore = (IVideoCore)addIn;
        videoCore.ConfigFilename = Path.Combine(folder, "recar2-addin.cfg");
        videoCore.LogDirectory = Path.Combine(folder, "logs");
        Try("Initialize", videoCore.Initialize);
        addIn.Done();
        return 0;
    }
}
