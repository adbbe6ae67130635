// Part of the phone stand-in (no Android here): the dialogs Android shows over the activity, as Forms'
// Android platform opens them: alerts and action sheets (from Page.DisplayAlert/DisplayActionSheet),
// and the picker and date picker dialogs a tap on those controls opens. The user answers with
// ok / cancel / pick; back dismisses the top one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    internal abstract class PhoneDialog
    {
        public abstract void Render(StringBuilder sb);

        /// <summary>The positive button; returns an error text or null.</summary>
        public abstract string Ok();

        /// <summary>The negative button.</summary>
        public abstract string Cancel();

        /// <summary>The back key (the dialog is cancelled).</summary>
        public virtual void Dismiss() => Cancel();

        /// <summary>A choice from the dialog's list; returns an error text or null.</summary>
        public virtual string Pick(string choice) => "this dialog has no list to pick from";

        protected static string Q(string text) => ScreenRenderer.Q(text);
    }

    internal sealed class AlertDialog : PhoneDialog
    {
        private readonly AlertArguments _args;

        public AlertDialog(AlertArguments args)
        {
            _args = args;
        }

        public override void Render(StringBuilder sb)
        {
            sb.Append("Alert: ").Append(_args.Title ?? "").Append(" / ").Append((_args.Message ?? "").Replace("\n", " "));
            if (_args.Accept != null) sb.Append(" [ok: ").Append(_args.Accept).Append(']');
            if (_args.Cancel != null) sb.Append(" [cancel: ").Append(_args.Cancel).Append(']');
            sb.Append('\n');
        }

        /// <summary>With one button (DisplayAlert(title, message, cancel)), ok presses that button.</summary>
        public override string Ok()
        {
            _args.SetResult(_args.Accept != null);
            return null;
        }

        public override string Cancel()
        {
            _args.SetResult(false);
            return null;
        }
    }

    internal sealed class ActionSheetDialog : PhoneDialog
    {
        private readonly ActionSheetArguments _args;
        private readonly List<string> _options;

        public ActionSheetDialog(ActionSheetArguments args)
        {
            _args = args;
            _options = new List<string>();
            if (args.Destruction != null) _options.Add(args.Destruction);
            if (args.Buttons != null) _options.AddRange(args.Buttons.Where(b => b != null));
        }

        public override void Render(StringBuilder sb)
        {
            sb.Append("ActionSheet: ").Append(_args.Title ?? "");
            if (_args.Cancel != null) sb.Append(" [cancel: ").Append(_args.Cancel).Append(']');
            sb.Append('\n');
            for (int i = 0; i < _options.Count; i++)
                sb.Append("  (").Append(i).Append(") ").Append(_options[i]).Append('\n');
        }

        public override string Ok() => "pick an option: pick I";

        public override string Cancel()
        {
            _args.SetResult(_args.Cancel);
            return null;
        }

        public override void Dismiss() => _args.SetResult(null);

        public override string Pick(string choice)
        {
            if (!int.TryParse(choice, out var i) || i < 0 || i >= _options.Count) return "no option " + choice;
            _args.SetResult(_options[i]);
            return null;
        }
    }

    /// <summary>The list a tap on a Picker opens; picking sets SelectedIndex as the Android renderer does.</summary>
    internal sealed class PickerDialog : PhoneDialog
    {
        private readonly Picker _picker;

        public PickerDialog(Picker picker)
        {
            _picker = picker;
        }

        public Picker Picker => _picker;

        public override void Render(StringBuilder sb)
        {
            sb.Append("Picker: ").Append(_picker.Title ?? "").Append(" [cancel]\n");
            for (int i = 0; i < _picker.Items.Count; i++)
                sb.Append("  (").Append(i).Append(") ").Append(_picker.Items[i]).Append(i == _picker.SelectedIndex ? " *" : "").Append('\n');
        }

        public override string Ok() => "pick an item: pick I";

        public override string Cancel() => null;

        public override string Pick(string choice) => Select(_picker, choice);

        public static string Select(Picker picker, string choice)
        {
            if (!int.TryParse(choice, out var i) || i < 0 || i >= picker.Items.Count) return "no item " + choice;
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, i);
            return null;
        }
    }

    /// <summary>The calendar a tap on a DatePicker opens; picking yyyy-MM-dd sets Date as the Android renderer does.</summary>
    internal sealed class DatePickerDialog : PhoneDialog
    {
        private readonly DatePicker _picker;

        public DatePickerDialog(DatePicker picker)
        {
            _picker = picker;
        }

        public override void Render(StringBuilder sb)
        {
            sb.Append("DatePicker: ").Append(_picker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
              .Append(" (from ").Append(_picker.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
              .Append(" to ").Append(_picker.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
              .Append(") [ok] [cancel]\n");
        }

        /// <summary>Ok keeps the shown date.</summary>
        public override string Ok() => null;

        public override string Cancel() => null;

        public override string Pick(string choice) => Select(_picker, choice);

        public static string Select(DatePicker picker, string choice)
        {
            if (!DateTime.TryParseExact(choice, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return "not a date (yyyy-MM-dd): " + choice;
            if (date < picker.MinimumDate.Date || date > picker.MaximumDate.Date)
                return "the calendar offers " + picker.MinimumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    + " to " + picker.MaximumDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " only";
            ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
            return null;
        }
    }

    /// <summary>The clock a tap on a TimePicker opens; picking HH:mm sets Time.</summary>
    internal sealed class TimePickerDialog : PhoneDialog
    {
        private readonly TimePicker _picker;

        public TimePickerDialog(TimePicker picker)
        {
            _picker = picker;
        }

        public override void Render(StringBuilder sb) =>
            sb.Append("TimePicker: ").Append(_picker.Time.ToString("hh\\:mm", CultureInfo.InvariantCulture)).Append(" [ok] [cancel]\n");

        public override string Ok() => null;

        public override string Cancel() => null;

        public override string Pick(string choice) => Select(_picker, choice);

        public static string Select(TimePicker picker, string choice)
        {
            if (!TimeSpan.TryParseExact(choice, "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                return "not a time (HH:mm): " + choice;
            ((IElementController)picker).SetValueFromRenderer(TimePicker.TimeProperty, time);
            return null;
        }
    }
}
