// Stand-in for the framework's logs (Mallenom.Diagnostics.Logs): the log interface and manager hand
// on to log4net; LogView and LogViewToolStrip show the records of an in-memory appender.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Mallenom.Diagnostics.Logs
{
    public interface ILog
    {
        void Debug(string message, Exception exception = null);
        void DebugFormat(string format, params object[] args);
        void Info(string message, Exception exception = null);
        void Warn(string message, Exception exception = null);
        void Error(string message, Exception exception = null);
    }

    public static class LogManager
    {
        /// <summary>
        /// Keeps every record; LogView shows the appender of this name.
        /// </summary>
        public const string RootAppenderName = "root";

        private static readonly PatternLayout Layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception");

        static LogManager()
        {
            var memory = new MemoryAppender { Name = RootAppenderName, Layout = Layout };
            memory.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(Hierarchy, memory);
            Hierarchy.Root.Level = Level.All;
        }

        private static Hierarchy Hierarchy
        {
            get { return (Hierarchy)log4net.LogManager.GetRepository(typeof(LogManager).Assembly); }
        }

        /// <summary>
        /// The log named after the class that calls this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLog()
        {
            return GetLog(new StackFrame(1, false).GetMethod().DeclaringType);
        }

        public static ILog GetLog(Type type)
        {
            return new Log(log4net.LogManager.GetLogger(typeof(LogManager).Assembly, type));
        }

        internal static IAppender FindAppender(string name)
        {
            return Hierarchy.GetAppenders().FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// Adds an appender that writes every record to a file in the directory, created if missing.
        /// </summary>
        public static void StartFileLog(string directory)
        {
            if (FindAppender("file:" + directory) != null)
                return;
            Directory.CreateDirectory(directory);
            var file = new FileAppender
            {
                Name = "file:" + directory,
                File = Path.Combine(directory, "recar2.log"),
                AppendToFile = true,
                Layout = Layout,
                LockingModel = new FileAppender.MinimalLock(),
            };
            file.ActivateOptions();
            Hierarchy.Root.AddAppender(file);
        }

        private sealed class Log : ILog
        {
            private readonly log4net.ILog _log;

            public Log(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(string message, Exception exception = null) { _log.Debug(message, exception); }
            public void DebugFormat(string format, params object[] args) { _log.DebugFormat(format, args); }
            public void Info(string message, Exception exception = null) { _log.Info(message, exception); }
            public void Warn(string message, Exception exception = null) { _log.Warn(message, exception); }
            public void Error(string message, Exception exception = null) { _log.Error(message, exception); }
        }
    }

    /// <summary>
    /// Lists the records of the in-memory appender named by AppenderName, and the new ones as they come.
    /// </summary>
    public class LogView : ListBox
    {
        private readonly Timer _timer = new Timer { Interval = 500 };
        private int _shown;

        public LogView()
        {
            HorizontalScrollbar = true;
            _timer.Tick += (s, e) => ShowNewRecords();
            _timer.Start();
        }

        public string AppenderName { get; set; }

        public void ShowNewRecords()
        {
            var appender = LogManager.FindAppender(AppenderName) as MemoryAppender;
            if (appender == null)
                return;
            var events = appender.GetEvents();
            for (; _shown < events.Length; _shown++)
                Items.Add(string.Format("{0:HH:mm:ss} {1} {2}: {3}", events[_shown].TimeStamp, events[_shown].Level,
                    events[_shown].LoggerName, events[_shown].RenderedMessage));
        }

        /// <summary>
        /// Clears the view; only newer records are shown from now on.
        /// </summary>
        public void Clear()
        {
            ShowNewRecords();
            Items.Clear();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ShowNewRecords();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }

    public class LogViewToolStrip : ToolStrip
    {
        public LogViewToolStrip()
        {
            Items.Add(new ToolStripButton("Очистить", null, (s, e) => LogView?.Clear()));
        }

        public LogView LogView { get; set; }
    }
}
