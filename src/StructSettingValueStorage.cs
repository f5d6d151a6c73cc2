/*
 * Exposes one member of a struct-valued property as a setting. Reading fetches the struct from the
 * owner object and reads the named member. Writing takes a copy, builds a changed copy through
 * CreateNewStruct and assigns it back to the owner's property, because changing a copy alone would
 * leave the owner unchanged.
 */
using System;
using System.Reflection;
using Mallenom;
using Mallenom.Setup.Settings;
using Mallenom.Verify;

namespace Recar2
{
    internal class StructSettingValueStorage<T, TValue> : ISettingValueStorage<TValue> where T : struct
    {
        private readonly object _instance;
        private readonly string _propPropertyName;
        private readonly PropertyInfo _pi;

        public StructSettingValueStorage(object instance, string propertyName, string propPropertyName)
        {
            Argument.IsNotNull(instance, "instance");
            Argument.IsNeitherNullNorEmpty(propertyName, "propertyName");
            Argument.IsNeitherNullNorEmpty(propPropertyName, "propPropertyName");

            _instance = instance;
            _propPropertyName = propPropertyName;
            _pi = _instance.GetType().GetProperty(propertyName);

            // The property must be declared exactly as T, not as a nullable T or any other type.
            Argument.IsTrue(_pi.PropertyType == typeof(T), "propertyName");
        }

        public Object GetValue()
        {
            var val = _pi.GetValue(_instance);
            var propInfo = val.GetType().GetProperty(_propPropertyName);
            return propInfo.GetValue(val);
        }

        public void SetValue(object value)
        {
            T val = (T)_pi.GetValue(_instance);
            var pi = val.GetType().GetProperty(_propPropertyName);
            T newVal = this.CreateNewStruct(pi, val, (TValue)value);
            _pi.SetValue(_instance, newVal);
        }

        /// <summary>
        /// Boxing first lets reflection change the member on the boxed copy, whereas calling
        /// SetValue on val would box a separate copy and lose the change. Subclasses can override
        /// this to build the struct through a constructor instead.
        /// </summary>
        protected virtual T CreateNewStruct(PropertyInfo pi, T val, TValue value)
        {
            object objVal = val;
            pi.SetValue(objVal, value);
            return (T)objVal;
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
