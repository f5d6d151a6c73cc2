// Stand-in for the framework's application profile (Mallenom.AppServices), file and directory
// names beside the assemblies and assembly information (Mallenom.Diagnostics), and the Visual C++
// runtime check (Mallenom.AppUtility).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mallenom.AppServices
{
    public enum ApplicationProfileDirectoryUsage
    {
        Configs,
        Logs,
    }

    public interface IApplicationProfileDirectory
    {
        ApplicationProfileDirectoryUsage Usage { get; }

        string FullPath { get; }

        void EnsureExists();
    }

    public interface IApplicationProfileRoot
    {
        IEnumerable<IApplicationProfileDirectory> Directories { get; }

        void RegisterDirectory(string name, ApplicationProfileDirectoryUsage usage);
    }

    public sealed class ApplicationProfileService
    {
        private readonly string _company;
        private readonly string _product;

        public ApplicationProfileService(string company, string product)
        {
            _company = company;
            _product = product;
        }

        /// <summary>
        /// The folder company/product under the user's local application data.
        /// </summary>
        public IApplicationProfileRoot GetRoot()
        {
            return new Root(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _company, _product));
        }

        private sealed class Root : IApplicationProfileRoot
        {
            private readonly string _path;
            private readonly List<IApplicationProfileDirectory> _directories = new List<IApplicationProfileDirectory>();

            public Root(string path)
            {
                _path = path;
            }

            public IEnumerable<IApplicationProfileDirectory> Directories
            {
                get { return _directories; }
            }

            public void RegisterDirectory(string name, ApplicationProfileDirectoryUsage usage)
            {
                _directories.Add(new Directory(Path.Combine(_path, name), usage));
            }
        }

        private sealed class Directory : IApplicationProfileDirectory
        {
            public Directory(string fullPath, ApplicationProfileDirectoryUsage usage)
            {
                FullPath = fullPath;
                Usage = usage;
            }

            public ApplicationProfileDirectoryUsage Usage { get; }

            public string FullPath { get; }

            public void EnsureExists()
            {
                System.IO.Directory.CreateDirectory(FullPath);
            }
        }
    }
}

namespace Mallenom.Diagnostics
{
    public static class DirectoryNameGenerator
    {
        /// <summary>
        /// The folder of the library's assemblies.
        /// </summary>
        public static string FromAssemblyLocation()
        {
            return Path.GetDirectoryName(typeof(DirectoryNameGenerator).Assembly.Location);
        }
    }

    public static class FileNameGenerator
    {
        /// <summary>
        /// The name in the folder of the library's assemblies; a rooted name is returned unchanged.
        /// </summary>
        public static string FromAssemblyLocation(string name)
        {
            return Path.Combine(DirectoryNameGenerator.FromAssemblyLocation(), name);
        }

        public static string FromAssemblyLocation(Assembly assembly, string folder, string name)
        {
            return Path.Combine(Path.GetDirectoryName(assembly.Location), folder, name);
        }
    }

    public sealed class AssemblyInfo
    {
        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        public Assembly Assembly { get; }

        /// <summary>
        /// The commit date of the assembly's AssemblyTimeStampAttribute, found by name since that
        /// attribute may be internal to its assembly; null without one.
        /// </summary>
        public DateTime? CommitDate
        {
            get
            {
                var attribute = Assembly.GetCustomAttributes(false)
                    .FirstOrDefault(a => a.GetType().Name == "AssemblyTimeStampAttribute");
                return (DateTime?)attribute?.GetType().GetProperty("CommitTimeStamp")?.GetValue(attribute);
            }
        }

        public string GetApplicationVersion()
        {
            return Assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// The informational version, or the version where the assembly has none.
        /// </summary>
        public string GetApplicationFullVersion()
        {
            return Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                   ?? GetApplicationVersion();
        }
    }
}

namespace Mallenom.AppUtility
{
    public enum PlatformToolset
    {
        Vc14,
    }
}

namespace Mallenom.AppUtility.Software
{
    public static class VCRedistChecker
    {
        /// <summary>
        /// The stand-in kernel is managed code and needs no native Visual C++ runtime, so the runtime
        /// is reported present.
        /// </summary>
        public static bool IsInstalled(PlatformToolset toolset)
        {
            return true;
        }
    }
}
