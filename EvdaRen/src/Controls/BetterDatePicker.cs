using System;
using Xamarin.Forms;

namespace EvdaRen.Controls
{
	/// <summary>
	/// Extends the Xamarin Forms DatePicker control to keep its original date format.
	/// </summary>
	public class BetterDatePicker : DatePicker
	{
		/// <summary>
		/// Stays null until a non-null binding context is set; until then format restores do
		/// nothing.
		/// </summary>
		public string _originalFormat = null;

		/// <summary>
		/// Creates a new BetterDatePicker instance with sensible defaults.
		/// </summary>
		public BetterDatePicker()
		{
			Format = "d"; // Defaults to short date format, can be changed via the property.
		}

		/// <summary>
		/// Refreshes the date to update the format when the binding context is set/changed.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext != null)
			{
				// The format current at binding time is taken as the one to restore, so a format
				// set after binding is overwritten by later restores.
				_originalFormat = Format;

				UpdateDate();
			}
		}

		/// <summary>
		/// Restores the original format when the date changes.
		/// </summary>
		/// <param name="propertyName">The name of the property that was changed, or null if all the bindings on the
		/// object have changed.</param>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Also restore the format when the picker loses focus while showing today's date.
			if (propertyName == DateProperty.PropertyName ||
				(propertyName == IsFocusedProperty.PropertyName && !this.IsFocused && Date.ToString("d") == DateTime.Now.ToString("d")))
			{
				AssignValue();
			}

			if (propertyName == DateProperty.PropertyName)
			{
				// Today's date is compared in the saved format; with a null format both sides use
				// the default date format.
				if (Date.ToString(_originalFormat) == DateTime.Now.ToString(_originalFormat))
					UpdateDate();
			}
		}

		public string DoneButtonText
		{
			get { return (string)GetValue(DoneButtonTextProperty); }
			set { SetValue(DoneButtonTextProperty, value); }
		}
		/// <summary>
		/// Declared for platform renderers to read; nothing here uses it.
		/// </summary>
		public static readonly BindableProperty DoneButtonTextProperty = BindableProperty.Create(
			"DoneButtonText",
			typeof(string),
			typeof(BetterDatePicker),
			"Done",
			BindingMode.TwoWay);

		private void UpdateDate()
		{
			if (_originalFormat != null)
			{
				Format = _originalFormat;
			}
		}

		public void AssignValue()
		{
			UpdateDate();
		}
	}
}
