// Stand-in for the framework's argument and state checks (Mallenom.Verify) and its string and
// exception helpers; the real framework can't be had.
using System;
using System.Globalization;
using System.Threading;

namespace Mallenom.Verify
{
    public static class Argument
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void IsNeitherNullNorEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("Value is null or empty.", name);
        }

        public static void IsNeitherNullNorWhitespace(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException("Value is null or white space.", name);
        }

        public static void IsTrue(bool condition, string name, string message = null)
        {
            if (!condition) throw new ArgumentException(message ?? "Condition is false.", name);
        }

        public static void IsFalse(bool condition, string name, string message = null)
        {
            if (condition) throw new ArgumentException(message ?? "Condition is true.", name);
        }

        public static void IsInRange<T>(T min, T value, T max, string name) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
                throw new ArgumentOutOfRangeException(name, value, string.Format("Value must lie between {0} and {1}.", min, max));
        }
    }

    public static class State
    {
        public static void IsTrue(bool condition, string message)
        {
            if (!condition) throw new InvalidOperationException(message);
        }

        public static void IsFalse(bool condition, string message)
        {
            if (condition) throw new InvalidOperationException(message);
        }
    }
}

namespace Mallenom
{
    public static class StringExtensions
    {
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}

namespace System
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True for the exceptions after which a process cannot go on.
        /// </summary>
        public static bool IsCritical(this Exception exception)
        {
            return exception is OutOfMemoryException || exception is StackOverflowException ||
                   exception is ThreadAbortException || exception is AccessViolationException;
        }
    }
}
