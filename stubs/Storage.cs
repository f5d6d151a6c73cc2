// Stand-in for the framework's object storage (Mallenom.Storage): objects, parameters and
// attributes kept in an XML document, values written with the invariant culture.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Mallenom.Storage
{
    public interface IObjectStorageWriter
    {
        IObjectStorageWriter BeginChildObject(string name);
        void EndChildObject(IObjectStorageWriter child);
        void WriteParameter<T>(string name, T value);
        void WriteAttribute<T>(string name, T value);
    }

    public interface IObjectStorageReader
    {
        /// <summary>
        /// Null when there is no child of that name.
        /// </summary>
        IObjectStorageReader TryGetChildStorage(string name);
        T TryReadParameter<T>(string name, T defaultValue);
        T TryReadAttribute<T>(string name, T defaultValue);
        T ReadAttribute<T>(string name);
    }

    public static class XmlDataFormat
    {
        private const string RootName = "Storage";
        private const string ParameterName = "Parameter";

        public static void SerializeTo(string path, Action<IObjectStorageWriter> write)
        {
            var root = new XElement(RootName);
            write(new Node(root));
            new XDocument(root).Save(path);
        }

        public static void DeserializeFrom(string path, Action<IObjectStorageReader> read)
        {
            read(new Node(XDocument.Load(path).Root));
        }

        private static string ToText(object value)
        {
            if (value is TimeSpan)
                return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();
        }

        private static T FromText<T>(string text)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)Enum.Parse(type, text);
            if (type == typeof(TimeSpan))
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private sealed class Node : IObjectStorageWriter, IObjectStorageReader
        {
            private readonly XElement _element;

            public Node(XElement element)
            {
                _element = element;
            }

            public IObjectStorageWriter BeginChildObject(string name)
            {
                return new Node(new XElement(name));
            }

            public void EndChildObject(IObjectStorageWriter child)
            {
                _element.Add(((Node)child)._element);
            }

            public void WriteParameter<T>(string name, T value)
            {
                _element.Add(new XElement(ParameterName, new XAttribute("Name", name), ToText(value)));
            }

            public void WriteAttribute<T>(string name, T value)
            {
                _element.SetAttributeValue(name, ToText(value));
            }

            public IObjectStorageReader TryGetChildStorage(string name)
            {
                var child = _element.Element(name);
                return child == null ? null : new Node(child);
            }

            public T TryReadParameter<T>(string name, T defaultValue)
            {
                var parameter = _element.Elements(ParameterName).FirstOrDefault(e => (string)e.Attribute("Name") == name);
                return parameter == null ? defaultValue : FromText<T>(parameter.Value);
            }

            public T TryReadAttribute<T>(string name, T defaultValue)
            {
                var attribute = _element.Attribute(name);
                return attribute == null ? defaultValue : FromText<T>(attribute.Value);
            }

            public T ReadAttribute<T>(string name)
            {
                var attribute = _element.Attribute(name);
                if (attribute == null)
                    throw new InvalidOperationException(string.Format("Attribute '{0}' not found.", name));
                return FromText<T>(attribute.Value);
            }
        }
    }
}
