// Stand-in for the framework's settings (Mallenom.Setup.Settings, Mallenom.Setup.Controls and the
// AlgParamAttribute of Mallenom.Algorithms): settings, their value storages and a repository of
// settings by namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mallenom.Setup.Settings;

namespace Mallenom.Setup.Settings
{
    public enum SettingCategory
    {
        Default,
    }

    /// <summary>
    /// A bound of a range; only named by the library's range interfaces.
    /// </summary>
    public sealed class FieldDescriptor
    {
    }

    public interface INamedParameter
    {
        string Name { get; }
    }

    public interface IGeneralSetting : INamedParameter
    {
        string DisplayName { get; }
        string Description { get; }
        object GetValue();
        void SetValue(object value);
    }

    public interface IIntervalSetting<T>
    {
        event EventHandler MinMaxChanged;
        event EventHandler StepChanged;
        T Minimum { get; }
        T Maximum { get; }
        T Step { get; }
        object GetMinimum();
        object GetMaximum();
        object GetStep();
    }

    public interface ISettingValueStorage
    {
        object GetValue();
        void SetValue(object value);
    }

    public interface ISettingValueStorage<T> : ISettingValueStorage
    {
    }

    public sealed class PropertySettingValueStorage<T> : ISettingValueStorage<T>
    {
        private readonly object _instance;
        private readonly PropertyInfo _property;

        public PropertySettingValueStorage(object instance, PropertyInfo property)
        {
            _instance = instance;
            _property = property;
        }

        public object GetValue() { return _property.GetValue(_instance); }
        public void SetValue(object value) { _property.SetValue(_instance, value); }
    }

    public sealed class VirtualSettingStorage<T> : ISettingValueStorage<T>
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public VirtualSettingStorage(Func<T> getter, Action<T> setter)
        {
            _getter = getter;
            _setter = setter;
        }

        public object GetValue() { return _getter(); }
        public void SetValue(object value) { _setter((T)value); }
    }

    /// <summary>
    /// A setting of type T: the value lives in the storage given to the constructor, or in the setting
    /// itself when it has none.
    /// </summary>
    public class BaseSetting<T> : IGeneralSetting
    {
        private readonly ISettingValueStorage _storage;
        private T _value;

        public BaseSetting(string name, string displayName, string description, bool readOnly, T @default)
            : this(null, name, displayName, SettingCategory.Default, readOnly, @default)
        {
            Description = description;
        }

        public BaseSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly, T @default)
        {
            _storage = storage;
            Name = name;
            DisplayName = displayName;
            Category = category;
            ReadOnly = readOnly;
            Default = @default;
            if (storage == null)
                _value = @default;
        }

        public string Name { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public SettingCategory Category { get; set; }
        public bool ReadOnly { get; set; }
        public T Default { get; }

        public T Value
        {
            get { return _storage == null ? _value : (T)_storage.GetValue(); }
            set
            {
                if (_storage == null)
                    _value = value;
                else
                    _storage.SetValue(value);
            }
        }

        public object GetValue() { return Value; }

        public void SetValue(object value) { Value = ConvertValue(value); }

        public void SetDefault() { Value = Default; }

        public virtual bool ValidateValue(T value) { return true; }

        protected virtual Mallenom.Setup.Controls.SettingControlOptions CreateDefaultSettingControlOptions()
        {
            return null;
        }

        private static T ConvertValue(object value)
        {
            if (value is T)
                return (T)value;
            if (typeof(T).IsEnum)
                return (T)(value is string ? Enum.Parse(typeof(T), (string)value) : Enum.ToObject(typeof(T), value));
            if (typeof(T) == typeof(TimeSpan))
                return (T)(object)(value is string ? TimeSpan.Parse((string)value, CultureInfo.InvariantCulture) : TimeSpan.FromSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", Name, Value);
        }
    }

    public class IntervalSetting<T> : BaseSetting<T>, IIntervalSetting<T>
    {
        public event EventHandler MinMaxChanged;
        public event EventHandler StepChanged;

        public IntervalSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, T minimum, T maximum, T step, T @default)
            : base(storage, name, displayName, category, readOnly, @default)
        {
            Format = format;
            Minimum = minimum;
            Maximum = maximum;
            Step = step;
        }

        public string Format { get; }
        public T Minimum { get; }
        public T Maximum { get; }
        public T Step { get; }
        public object GetMinimum() { return Minimum; }
        public object GetMaximum() { return Maximum; }
        public object GetStep() { return Step; }
    }

    public class IntegerSetting<T> : IntervalSetting<T>
    {
        public IntegerSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, T minimum, T maximum, T step, T @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default)
        {
            ApplyImmediately = applyImmediately;
        }

        /// <summary>
        /// The last constructor flag of the interval settings, kept as given.
        /// </summary>
        public bool ApplyImmediately { get; }
    }

    public sealed class IntegerSetting : IntegerSetting<int>
    {
        public IntegerSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, int minimum, int maximum, int step, int @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default, applyImmediately)
        {
        }
    }

    public sealed class ShortSetting : IntegerSetting<short>
    {
        public ShortSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, short minimum, short maximum, short step, short @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default, applyImmediately)
        {
        }
    }

    public sealed class ByteSetting : IntegerSetting<byte>
    {
        public ByteSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, byte minimum, byte maximum, byte step, byte @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default, applyImmediately)
        {
        }
    }

    public sealed class FloatSetting : IntegerSetting<float>
    {
        public FloatSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, float minimum, float maximum, float step, float @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default, applyImmediately)
        {
        }
    }

    public sealed class DoubleSetting : IntegerSetting<double>
    {
        public DoubleSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, double minimum, double maximum, double step, double @default, bool applyImmediately = false)
            : base(storage, name, displayName, category, readOnly, format, minimum, maximum, step, @default, applyImmediately)
        {
        }
    }

    public sealed class TimeSpanSetting : BaseSetting<TimeSpan>
    {
        public TimeSpanSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly, TimeSpan @default)
            : base(storage, name, displayName, category, readOnly, @default)
        {
        }
    }

    public sealed class BooleanSetting : BaseSetting<bool>
    {
        public BooleanSetting(ISettingValueStorage storage, string name, string displayName, SettingCategory category, bool readOnly,
            string format, bool @default)
            : base(storage, name, displayName, category, readOnly, @default)
        {
            Format = format;
        }

        public string Format { get; }
    }

    public sealed class EnumSetting<T> : BaseSetting<T>
    {
        public EnumSetting(ISettingValueStorage<T> storage, string name, string displayName, SettingCategory category, bool readOnly, T @default)
            : base(storage, name, displayName, category, readOnly, @default)
        {
        }

        public EnumSetting(string name, string displayName, T @default)
            : base(null, name, displayName, SettingCategory.Default, false, @default)
        {
        }
    }

    /// <summary>
    /// Marks a property as a setting; CreateSetting builds the setting over that property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(string displayName = null)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }

        public IGeneralSetting CreateSetting(object instance, PropertyInfo property)
        {
            var type = property.PropertyType;
            var storage = Activator.CreateInstance(typeof(PropertySettingValueStorage<>).MakeGenericType(type), instance, property);
            var @default = type.IsValueType ? Activator.CreateInstance(type) : null;
            return (IGeneralSetting)Activator.CreateInstance(typeof(BaseSetting<>).MakeGenericType(type),
                storage, property.Name, DisplayName ?? property.Name, SettingCategory.Default, !property.CanWrite, @default);
        }
    }

    /// <summary>
    /// Keeps parameters by namespace; a name is unique within its namespace.
    /// </summary>
    public sealed class SettingRepository
    {
        private readonly Dictionary<string, List<INamedParameter>> _parameters = new Dictionary<string, List<INamedParameter>>();

        public void RegisterParameter(string nspace, INamedParameter parameter)
        {
            List<INamedParameter> list;
            if (!_parameters.TryGetValue(nspace, out list))
                _parameters.Add(nspace, list = new List<INamedParameter>());
            if (list.Any(p => p.Name == parameter.Name))
                throw new ArgumentException(string.Format("Parameter '{0}' is already registered in '{1}'.", parameter.Name, nspace), "parameter");
            list.Add(parameter);
        }

        public void UnregisterParameters(string nspace)
        {
            _parameters.Remove(nspace);
        }

        public IEnumerable<string> GetNamespaces()
        {
            return _parameters.Keys;
        }

        public IEnumerable<INamedParameter> GetParameters(string nspace)
        {
            return GetNamespace(nspace);
        }

        public INamedParameter this[string nspace, string name]
        {
            get
            {
                var parameter = GetNamespace(nspace).FirstOrDefault(p => p.Name == name);
                if (parameter == null)
                    throw new KeyNotFoundException(string.Format("Parameter '{0}' not found in '{1}'.", name, nspace));
                return parameter;
            }
        }

        private List<INamedParameter> GetNamespace(string nspace)
        {
            List<INamedParameter> list;
            if (!_parameters.TryGetValue(nspace, out list))
                throw new KeyNotFoundException(string.Format("Namespace '{0}' not found.", nspace));
            return list;
        }
    }
}

namespace Mallenom.Setup.Controls
{
    public abstract class BaseSettingControl : UserControl
    {
    }

    public interface ISettingControlProvider
    {
        BaseSettingControl CreateSettingControl(INamedParameter parameter, SettingControlOptions options);
    }

    public sealed class SettingControlOptions
    {
        public SettingControlOptions(ISettingControlProvider provider)
        {
            Provider = provider;
        }

        public ISettingControlProvider Provider { get; }
    }
}

namespace Mallenom.Algorithms
{
    /// <summary>
    /// Marks an algorithm parameter with its display name, limits and default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlgParamAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
        public object DefaultValue { get; set; }
    }
}
