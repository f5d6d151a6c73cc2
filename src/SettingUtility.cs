/*
 * Builds value storages and setting objects bound to members of live objects. The CreateStorage
 * overloads compile member lambdas into getter/setter delegates, or wrap delegates the caller
 * supplies. The struct and cropping variants keep only member names. GetSettings scans an object's
 * public instance properties. It tries SettingAttribute first and falls back to AlgParamAttribute,
 * which is mapped by property type with its bounds converted through Unbox.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Mallenom.Diagnostics.Logs;
using Mallenom.Setup.Settings;
using Mallenom.Verify;
using System.Reflection;

#endregion

namespace Recar2
{
    static class SettingUtility
    {
        static readonly ILog Log = LogManager.GetLog(typeof (SettingUtility));

        /// <summary>
        /// The lambda body must be a direct member access such as x =&gt; x.Count; any other shape
        /// makes the cast below throw InvalidCastException. The lambda's own parameter is
        /// discarded, and the member is rebound to instance as a constant, so the storage reads and
        /// writes that one object.
        /// </summary>
        public static ISettingValueStorage<TProperty> CreateStorage<TObject, TProperty>(
            TObject instance, Expression<Func<TObject, TProperty>> memberExpression) where TObject : class
        {
            Argument.IsNotNull(instance, "instance");
            Argument.IsNotNull(memberExpression, "memberExpression");

            var member = ((MemberExpression) memberExpression.Body).Member;
            Expression memberAccess;
            var memberAsProperty = member as PropertyInfo;
            if (memberAsProperty != null)
                memberAccess = Expression.Property(Expression.Constant(instance), memberAsProperty);
            else
            {
                var memberAsField = member as FieldInfo;
                if (memberAsField != null)
                    memberAccess = Expression.Field(Expression.Constant(instance), memberAsField);
                else
                    throw new ArgumentException();
            }

            // This same parameter object must appear both in the assignment and in the lambda's
            // parameter list, or compilation fails on an unbound variable.
            var parameter = Expression.Parameter(typeof(TProperty));

            var getter = Expression.Lambda<Func<TProperty>>(memberAccess).Compile();
            // Expression.Assign throws here for a property without a setter or a readonly field,
            // so such members cannot get a storage.
            var setter = Expression.Lambda<Action<TProperty>>(Expression.Assign(memberAccess, parameter), parameter).
                Compile();

            return new VirtualSettingStorage<TProperty>(getter, setter);
        }

        public static ISettingValueStorage CreateStorage<T>(Func<T> getter, Action<T> setter)
        {
            Argument.IsNotNull(getter, "getter");
            Argument.IsNotNull(setter, "setter");

            return new GetAndSetSettingValueStorage<T>(getter, setter);
        }

        /// <summary>
        /// Only member names survive and the lambdas are never compiled: x =&gt; x.Area and a =&gt;
        /// a.Width give "Area" and "Width". Each body must be a direct member access or the cast
        /// throws.
        /// </summary>
        public static ISettingValueStorage CreateStorageByStruct<TObject, TProperty1, TProperty2>(
            TObject instance,
            Expression
                <Func<TObject, TProperty1>> memberExpression1,
            Expression
                <Func<TProperty1, TProperty2>> memberExpression2) where TProperty1 : struct where TObject : class
        {
            Argument.IsNotNull(instance, "instance");
            Argument.IsNotNull(memberExpression1, "memberExpression1");
            Argument.IsNotNull(memberExpression2, "memberExpression2");

            var member1 = ((MemberExpression) memberExpression1.Body).Member;
            var member2 = ((MemberExpression) memberExpression2.Body).Member;

            return new StructSettingValueStorage<TProperty1, TProperty2>(instance, member1.Name, member2.Name);
        }

        /// <summary>
        /// Uses the same name extraction as CreateStorageByStruct, but fixes the outer member to
        /// Cropping and does not pass TProperty on to the storage.
        /// </summary>
        public static ISettingValueStorage CreateStorageByCropping<TObject, TProperty>(
            TObject instance,
            Expression
                <Func<TObject, Algorithms.Cropping>> memberExpression1,
            Expression
                <Func<Algorithms.Cropping, TProperty>> memberExpression2) where TProperty : struct where TObject : class
        {
            Argument.IsNotNull(instance, "instance");
            Argument.IsNotNull(memberExpression1, "memberExpression1");
            Argument.IsNotNull(memberExpression2, "memberExpression2");

            var member1 = ((MemberExpression) memberExpression1.Body).Member;
            var member2 = ((MemberExpression) memberExpression2.Body).Member;

            return new CroppingSettingValueStorage(instance, member1.Name, member2.Name);
        }

        /// <summary>
        /// Lazily yields at most one setting per public instance property. Properties with neither
        /// attribute, or whose creation throws a non-critical exception, are skipped, the latter
        /// being logged. Because this is an iterator, the null check on obj runs only when
        /// enumeration starts.
        /// </summary>
        public static IEnumerable<IGeneralSetting> GetSettings(object obj)
        {
            Argument.IsNotNull(obj, "obj");

            foreach (var prop in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                IGeneralSetting result = null;
                try
                {
                    // AlgParamAttribute is consulted only if SettingAttribute is absent or its
                    // CreateSetting returned null.
                    if (result == null)
                    {
                        var attr1 = prop.GetCustomAttribute<Mallenom.Setup.Settings.SettingAttribute>(true);
                        if (attr1 != null)
                            result = attr1.CreateSetting(obj, prop);
                    }

                    if (result == null)
                    {
                        var attr2 = prop.GetCustomAttribute<Mallenom.Algorithms.AlgParamAttribute>(true);
                        if (attr2 != null)
                            result = TryCreateSettingFromPropertyWithAlgParam(obj, prop, attr2);
                    }
                }
                catch (Exception ex) when (!ex.IsCritical())
                {
                    Log.Error(string.Format("Ошибка регистрации параметра: {0}.", prop.Name), ex);
                }

                if (result != null)
                    yield return result;
            }
        }

        /// <summary>
        /// Chooses a setting class by the exact property type. Enums, int, short, byte, float,
        /// double and bool are handled; any other type returns null, and GetSettings skips it.
        /// Enums go through reflection because the generic types must be closed over the runtime
        /// enum type.
        /// </summary>
        private static IGeneralSetting TryCreateSettingFromPropertyWithAlgParam(object obj, PropertyInfo prop,
            Mallenom.Algorithms.AlgParamAttribute attr)
        {
            IGeneralSetting setting = null;
            var propertyType = prop.PropertyType;
            if (propertyType.IsEnum)
            {
                // The argument array must match this signature exactly. The attribute's
                // DefaultValue is passed unconverted, so Invoke accepts it only if it is of the
                // enum type or null.
                var ctor1 = typeof(EnumSetting<>).MakeGenericType(propertyType).GetConstructor(new[]
                    {typeof (ISettingValueStorage<>).MakeGenericType(propertyType), typeof (string), typeof (string), typeof (SettingCategory), typeof (bool), propertyType});
                var ctor2 = typeof(PropertySettingValueStorage<>).MakeGenericType(propertyType).GetConstructor(new[]
                    {typeof (object), typeof (PropertyInfo)});
                setting =
                    (IGeneralSetting)
                        ctor1.Invoke(new[] {ctor2.Invoke(new object[] {obj, prop}), prop.Name, 
                            attr.DisplayName, SettingCategory.Default, false, attr.DefaultValue});
            }
            else if (propertyType == typeof (int))
            {
                // Absent or unconvertible bounds widen to the type's full range: a missing
                // MaxValue gives int.MaxValue, while a string "10" converts to 10.
                var min = Unbox(attr.MinValue, int.MinValue);
                var max = Unbox(attr.MaxValue, int.MaxValue);
                var def = Unbox(attr.DefaultValue, 0);
                setting = new IntegerSetting(new PropertySettingValueStorage<int>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", min, max, 1, def, false);
            }
            if (propertyType == typeof (short))
            {
                var min = Unbox(attr.MinValue, short.MinValue);
                var max = Unbox(attr.MaxValue, short.MaxValue);
                var def = Unbox(attr.DefaultValue, (short) 0);
                setting = new ShortSetting(new PropertySettingValueStorage<short>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", min, max, 1, def, false);
            }
            else if (propertyType == typeof (byte))
            {
                var min = Unbox(attr.MinValue, byte.MinValue);
                var max = Unbox(attr.MaxValue, byte.MaxValue);
                var def = Unbox(attr.DefaultValue, (byte)0);
                setting = new ByteSetting(new PropertySettingValueStorage<byte>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", min, max, 1, def, false);
            }
            else if (propertyType == typeof (float))
            {
                var min = Unbox(attr.MinValue, float.MinValue);
                var max = Unbox(attr.MaxValue, float.MaxValue);
                var def = Unbox(attr.DefaultValue, 0f);
                setting = new FloatSetting(new PropertySettingValueStorage<float>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", min, max, 1, def, false);
            }
            else if (propertyType == typeof (double))
            {
                var min = Unbox(attr.MinValue, double.MinValue);
                var max = Unbox(attr.MaxValue, double.MaxValue);
                var def = Unbox(attr.DefaultValue, 0d);
                setting = new DoubleSetting(new PropertySettingValueStorage<double>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", min, max, 1, def, false);
            }
            else if (propertyType == typeof (bool))
            {
                var def = Unbox(attr.DefaultValue, false);
                setting = new BooleanSetting(new PropertySettingValueStorage<bool>(obj, prop), prop.Name,
                    attr.DisplayName, SettingCategory.Default, false, "{0}", def);
            }
            return setting;
        }

        /// <summary>
        /// Null and failed conversions return def, and values already of type T pass straight
        /// through. Others go through Convert.ChangeType, so a double 2.7 becomes int 3, while 300
        /// overflows byte and yields def.
        /// </summary>
        private static T Unbox<T>(object val, T def)
        {
            if (val == null)
                return def;
            if (val is T)
                return (T) val;
            try
            {
                return (T) Convert.ChangeType(val, typeof (T));
            }
            catch
            {
                return def;
            }
        }
    }
}
