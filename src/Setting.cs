/*
 * Keeps one value of type T as a named setting with fixed minimum and maximum. When delegates are
 * supplied, Value reads and writes through them; otherwise it uses a private field. Writes are
 * refused while the setting is read-only.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Mallenom.Setup.Controls;
using Mallenom.Setup.Settings;
using Mallenom.Verify;

#endregion

namespace Recar2
{
	[PublicAPI]
	[ComVisible(false)]
	public class Setting<T> : BaseSetting<T>, IIntervalSetting<T>
	{
		public event EventHandler MinMaxChanged;
		public event EventHandler StepChanged;
		
		/// <summary>
		/// Read only when _getter is null and written only when _setter is null. The two checks are
		/// independent of each other.
		/// </summary>
		private T _value;
		private readonly Func<T> _getter;
		private readonly Action<T> _setter;

		public T Minimum { get; private set; }

		public T Maximum { get; private set; }

		public T Value
		{
			get { return _getter == null ? _value : _getter(); }
			set
			{
				// The read-only check runs before both write paths, so a setter delegate cannot
				// bypass it.
				State.IsFalse(ReadOnly, "Setting is read-only.");
				if (_setter != null)
					_setter(value);
				else
					_value = value;
			}
		}

		public T Step { get; private set; }

		#region Constructors

		internal Setting(string name, T minimum, T maximum, T @default, Func<T> getter, Action<T> setter)
			: base(name, name, null, false, @default)
		{
			Minimum = minimum;
			Maximum = maximum;
			_getter = getter;
			_setter = setter;
		}

		#endregion

		#region Methods

		public override bool ValidateValue(T value)
		{
			return true;
		}

		public object GetMinimum()
		{
			return Minimum;
		}

		public object GetMaximum()
		{
			return Maximum;
		}

		public object GetStep()
		{
			return default(T);
		}

		protected override SettingControlOptions CreateDefaultSettingControlOptions()
		{
			return new SettingControlOptions(new StubProvider());
		}

		/// <summary>
		/// Goes through Value, so the getter delegate is used when present. A null value throws
		/// here.
		/// </summary>
		public override string ToString()
		{
			return Value.ToString();
		}

        #endregion

        #region Internals

        private sealed class StubProvider : ISettingControlProvider
        {
            public BaseSettingControl CreateSettingControl(Mallenom.Setup.Settings.INamedParameter parameter, SettingControlOptions options)
            {
                return null;
            }
        }

        #endregion
	}
}
