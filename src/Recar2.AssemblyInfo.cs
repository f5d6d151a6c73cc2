using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion(Rev.Major + "." + Rev.Minor + "." + Rev.Build + "." + Rev.Revision)]
[assembly: AssemblyInformationalVersion(Rev.Major + "." + Rev.Minor + "." + Rev.Build + "." + Rev.Revision + "-" + Rev.Configuration + "+" + Rev.Hash)]
[assembly: InternalsVisibleTo("Recar2.Core.Tests")]
[assembly: Recar2.AssemblyTimeStamp("16.11.2019 17:16:34","07.11.2019 18:20:17")]

namespace Recar2
{
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class AssemblyTimeStampAttribute : Attribute
    {
        public DateTime? CompileTimeStamp
        {
            get;
        }

        public DateTime? CommitTimeStamp
        {
            get;
        }

        public AssemblyTimeStampAttribute(DateTime compileTimeStamp, DateTime commitTimeStamp)
        {
            CompileTimeStamp = compileTimeStamp;
            CommitTimeStamp = commitTimeStamp;
        }

        public AssemblyTimeStampAttribute(string compileDate, string commitDate)
        {
            CompileTimeStamp = DateTime.TryParseExact(compileDate, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out DateTime dt) ? dt : (DateTime?)null;
            CommitTimeStamp = DateTime.TryParseExact(commitDate, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out dt) ? dt : (DateTime?)null;
        }
    }
}
