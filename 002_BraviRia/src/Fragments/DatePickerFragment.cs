/*
 * Wraps Android's DatePickerDialog in a dialog fragment. The dialog opens on a given date or today
 * and hands the picked date to a callback as a DateTime. Android months count from 0 and DateTime
 * months from 1, so the month is converted in both directions.
 */
using System;
using AndroidX.Fragment.App;
using Android.App;
using Android.OS;
using Android.Widget;

namespace BraviRia.Fragments {
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener {
        /// <summary>
        /// Shared tag used when showing the dialog.
        /// </summary>
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
        /// <summary>
        /// Defaults to a do-nothing delegate, so OnDateSet has something to call when no handler
        /// was assigned.
        /// </summary>
        Action<DateTime> _dateSelectedHandler = delegate { };

        private DateTime? _fechaDefecto;

        /// <summary>
        /// Stores the callback and the initial date on the new instance. The handler runs when the
        /// user confirms a date.
        /// </summary>
        public static DatePickerFragment NewInstance(DateTime? fechaDefecto, Action<DateTime>onDateSelected) {
            DatePickerFragment frag = new DatePickerFragment();
            frag._dateSelectedHandler = onDateSelected;
            frag._fechaDefecto = fechaDefecto;
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) {
            DateTime now = DateTime.Now;

            if (_fechaDefecto.HasValue) {
                now = _fechaDefecto.Value;
            }

            // Android expects a 0-based month, so March (3) is passed as 2.
            return new DatePickerDialog(Activity, this, now.Year, now.Month - 1, now.Day);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth) {
            // Converts the 0-based month back, so 2 becomes March. The result has a midnight time
            // part.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            _dateSelectedHandler(selectedDate);
        }
    }
}
