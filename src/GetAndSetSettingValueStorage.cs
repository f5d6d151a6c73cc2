/*
 * Wraps a getter and setter delegate pair as a setting value storage. The untyped GetValue and
 * SetValue and the typed Value property all route through these same two delegates.
 */
using System;
using Mallenom.Setup.Settings;

namespace Recar2
{
    internal sealed class GetAndSetSettingValueStorage<TValue> : ISettingValueStorage<TValue>
    {
        private readonly Func<TValue> _getter;
        private readonly Action<TValue> _setter;

        public GetAndSetSettingValueStorage(Func<TValue> getter, Action<TValue> setter)
        {
            _getter = getter;
            _setter = setter;
        }

        public object GetValue()
        {
            return _getter();
        }

        public void SetValue(object value)
        {
            // A value of another type fails this cast before the setter runs.
            _setter((TValue)value);
        }

        public TValue Value
        {
            get
            {
                return (TValue)GetValue();
            }
            set
            {
                SetValue(value);
            }
        }
    }
}
