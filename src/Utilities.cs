using Mallenom;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Mallenom.Setup;
using Mallenom.Verify;
using Mallenom.Setup.Settings;
using Recar2.Algorithms;

namespace Recar2
{
    [ComVisible(false)]
    public interface IComparableRange : IComparable
    {
        FieldDescriptor Min
        {
            get;
        }

        FieldDescriptor Max
        {
            get;
        }
    }

    [ComVisible(false)]
    public interface IComparableInstanceRange : IComparableRange
    {
        /// <summary>
        /// Проверяет лежит ли значение в интервале
        /// </summary>
        /// <param name="value">
        /// Проверяемое значение.
        /// </param>
        /// <returns>true, если value лежит в промежутке, false - в противном случае.</returns>
        bool IsValueInRange(object value);
    }

    /// <summary>
    /// Представляет значение относительных отступов от краёв кадра.
    /// </summary>
    [ComVisible(false)]
    public struct Cropping
    {
        /// <summary>
        /// Значение отступа слева.
        /// </summary>
        public double Left
        {
            get;
            private set;
        }

        /// <summary>
        /// Значение отступа сверху.
        /// </summary>
        public double Top
        {
            get;
            private set;
        }

        /// <summary>
        /// Значение отступа справа.
        /// </summary>
        public double Right
        {
            get;
            private set;
        }

        /// <summary>
        /// Значение отступа снизу.
        /// </summary>
        public double Bottom
        {
            get;
            private set;
        }

        /// <summary>
        /// Обеспечивает возможность создания экземпляра
        /// и его дальнейшей инициализации.
        /// </summary>
        /// <param name="left">Отступ слева.</param>
        /// <param name="top">Отступ сверху.</param>
        /// <param name="right">Отступ справа.</param>
        /// <param name="bottom">Отступ снизу.</param>
        public Cropping(double left, double top, double right, double bottom)
            : this()
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        /// <summary>
        /// Copies the algorithm cropping values into the public struct unchanged.
        /// </summary>
        public static Cropping FromAnotherCropping(Algorithms.Cropping cropping)
        {
            return new Cropping(cropping.Left, cropping.Top, cropping.Right, cropping.Bottom);
        }

        public override string ToString()
        {
            return String.Format("Left={0}, Top={1}, Right={2}, Bottom={3}", this.Left, this.Top, this.Right, this.Bottom);
        }

        /// <summary>
        /// Экземпляр с нулевыми отсутпами краев.
        /// </summary>
        public static readonly Cropping Zero = new Cropping(0.0, 0.0, 0.0, 0.0);
    }

    /// <summary>
    /// Algorithms.Cropping is rebuilt through its constructor, changing only the named side.
    /// </summary>
    internal sealed class CroppingSettingValueStorage : StructSettingValueStorage<Algorithms.Cropping, Double>
    {
        public CroppingSettingValueStorage(Object instance, String propertyName, String propPropertyName)
            : base(instance, propertyName, propPropertyName)
        {
        }

        protected override Algorithms.Cropping CreateNewStruct(PropertyInfo pi, Algorithms.Cropping val, Double value)
        {
            switch (pi.Name)
            {
                case "Left":
                    return new Algorithms.Cropping(value, val.Top, val.Right, val.Bottom);

                case "Top":
                    return new Algorithms.Cropping(val.Left, value, val.Right, val.Bottom);

                case "Right":
                    return new Algorithms.Cropping(val.Left, val.Top, value, val.Bottom);

                case "Bottom":
                    return new Algorithms.Cropping(val.Left, val.Top, val.Right, value);

                // An unknown property name leaves the value as it was without error.
                default:
                    return val;
            }
        }
    }
}
