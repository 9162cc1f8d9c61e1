/*
 * Computes calendar boundaries, working-day and weekend counts, month spans and week numbers for
 * DateTime values. DateTimeTools holds the logic as static methods, and its properties apply those
 * methods to DateTime.Today. DateTimeExtensions forwards each extension call unchanged to the
 * matching DateTimeTools method. Boundary results are rebuilt through GetStartOfDay at
 * 00:00:00.000 or through GetEndOfDay at 23:59:59.999, as new values whose Kind is Unspecified.
 * Overloads without a start day take the week start from the current thread culture, so week
 * results vary with culture.
 */
using System;
using System.Threading;

namespace TalvaRel {
	public static class DateTimeTools {

		public static DateTime Today {
			get { return DateTime.Today; }
		}
		/// <summary>
		/// Unlike the other properties, which all start from Today, this one keeps the time of day.
		/// </summary>
		public static DateTime Now {
			get { return DateTime.Now; }
		}

		public static DateTime StartOfToday {
			get { return GetStartOfDay(DateTime.Today); }
		}

		public static DateTime EndOfToday {
			get { return GetEndOfDay(DateTime.Today); }
		}

		public static DateTime StartOfWeek {
			get { return GetStartOfWeek(DateTime.Today); }
		}

		public static DateTime EndOfWeek {
			get { return GetEndOfWeek(DateTime.Today); }
		}

		public static DateTime FirstWorkingDay {
			get { return GetFirstWorkingDay(DateTimeTools.Today); }
		}

		public static DateTime FirstDayOfWeek {
			get { return GetFirstDayOfWeek(DateTimeTools.Today); }
		}

		public static DateTime LastDayOfWeek {
			get { return GetLastDayOfWeek(DateTimeTools.Today); }
		}

		public static DateTime FirstDayOfMonth {
			get { return GetFirstDayOfMonth(DateTimeTools.Today); }
		}

		public static DateTime LastDayOfMonth {
			get { return GetLastDayOfMonth(DateTimeTools.Today); }
		}

		public static DateTime FirstDayOfYear {
			get { return GetFirstDayOfYear(DateTimeTools.Today); }
		}

		public static DateTime LastDayOfYear {
			get { return GetLastDayOfYear(DateTimeTools.Today); }
		}

		public static string CurrentMonth {
			get { return GetMonthName(DateTimeTools.Today); }
		}

		public static int WeekNumber {
			get { return GetWeekNumber(DateTimeTools.Today); }
		}

		public static DateTime GetStartOfDay(DateTime dateTime) {
			return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, 0);
		}

		public static DateTime GetEndOfDay(DateTime dateTime) {
			// The last whole millisecond of the given day.
			return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, 999);
		}

		/// <summary>
		/// Clamps the week start to the month. If the month begins mid-week, dates in its first
		/// partial week return the 1st rather than a date in the previous month. For example, with
		/// a Monday week start and a month beginning on a Wednesday, every date from the 1st to the
		/// following Sunday returns the 1st.
		/// </summary>
		public static DateTime GetStartOfWeek(DateTime dateTime) {
			DateTime dateStartWeek = DateTimeTools.GetFirstDayOfWeek(dateTime);
			DateTime dateStartMonth = DateTimeTools.GetFirstDayOfMonth(dateTime);
			if (dateStartWeek < dateStartMonth)
				return dateStartMonth;

			return dateStartWeek;
		}

		/// <summary>
		/// Mirrors GetStartOfWeek: a week running past the month's end is cut at the month's last
		/// day, 23:59:59.999.
		/// </summary>
		public static DateTime GetEndOfWeek(DateTime dateTime) {
			DateTime dateEndWeek = DateTimeTools.GetLastDayOfWeek(dateTime);
			DateTime dateEndMonth = DateTimeTools.GetLastDayOfMonth(dateTime);
			if (dateEndWeek > dateEndMonth)
				return dateEndMonth ;

			return dateEndWeek;
		}

		/// <summary>
		/// Only Saturday and Sunday move, forward to the following Monday; any weekday comes back
		/// as itself at midnight.
		/// </summary>
		public static DateTime GetFirstWorkingDay(DateTime dateTime) {
			DateTime date = dateTime;
			switch (dateTime.DayOfWeek) {
				case DayOfWeek.Sunday:
					date = date.AddDays(1);
					break;
				case DayOfWeek.Saturday:
					date = date.AddDays(2);
					break;
			}

			return DateTimeTools.GetStartOfDay(date);
		}

		/// <summary>
		/// Saturday steps back one day and Sunday two, both landing on the preceding Friday;
		/// weekdays come back unchanged at midnight.
		/// </summary>
		public static DateTime GetLastWorkingDay(DateTime dateTime) {
			DateTime date = dateTime;
			switch (dateTime.DayOfWeek) {
				case DayOfWeek.Sunday:
					date = date.AddDays(-2);
					break;
				case DayOfWeek.Saturday:
					date = date.AddDays(-1);
					break;
			}

			return DateTimeTools.GetStartOfDay(date);
		}

		public static DateTime GetFirstDayOfWeek(DateTime dateTime, DayOfWeek startOfWeek) {
			DateTime date = dateTime;
			// DayOfWeek runs from Sunday = 0 to Saturday = 6, so the difference lies in -6..6, and
			// adding 7 to negatives gives 0..6 days to step back. For example, a Sunday with a
			// Monday start gives 0 - 1 = -1, then 6, landing on the Monday six days earlier.
			int diff = date.DayOfWeek - startOfWeek;
			if (diff < 0)
				diff += 7;

			date = date.AddDays(-diff);

			return DateTimeTools.GetStartOfDay(date);
		}

		public static DateTime GetFirstDayOfWeek(DateTime dateTime) {
			return DateTimeTools.GetFirstDayOfWeek(dateTime, Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
		}

		public static DateTime GetLastDayOfWeek(DateTime dateTime, DayOfWeek startOfWeek) {
			// The last day is six days after the first, so the week always spans seven dates.
			DateTime date = DateTimeTools.GetFirstDayOfWeek(dateTime, startOfWeek).AddDays(6);

			return DateTimeTools.GetEndOfDay(date);
		}

		public static DateTime GetLastDayOfWeek(DateTime dateTime) {
			return DateTimeTools.GetLastDayOfWeek(dateTime, Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
		}

		public static DateTime GetFirstDayOfMonth(DateTime dateTime) {
			DateTime date = dateTime;

			// Steps back Day - 1 days, so the 17th goes back 16 days to the 1st.
			date = date.AddDays(-date.Day + 1);

			return DateTimeTools.GetStartOfDay(date);
		}

		public static DateTime GetLastDayOfMonth(DateTime dateTime) {
			DateTime date = dateTime;

			// AddMonths clamps to the target month's length, so subtracting the shifted day number
			// lands on the original month's last day. For example, 31 January becomes 28 February
			// in a common year, and minus 28 days gives 31 January; 15 March becomes 15 April, and
			// minus 15 gives 31 March.
			DateTime lastDayOfMonth = date.AddMonths(1);
			lastDayOfMonth = lastDayOfMonth.AddDays(-date.AddMonths(1).Day);

			return DateTimeTools.GetEndOfDay(lastDayOfMonth);
		}

		public static DateTime GetFirstDayOfYear(DateTime dateTime) {
			DateTime date = new DateTime(dateTime.Year, 1, 1);

			return DateTimeTools.GetStartOfDay(date);
		}

		public static DateTime GetLastDayOfYear(DateTime dateTime) {
			DateTime date = new DateTime(dateTime.Year, 12, 31);

			return DateTimeTools.GetEndOfDay(date);
		}

		public static int GetWeekDaysCount(DateTime dateTimeStart, DateTime dateTimeEnd) {
			// Counts Monday-to-Friday dates with both ends included, by scaling the elapsed days
			// by 5/7 and correcting for the weekday offset between the ends. For example, Monday
			// to the Friday four days later gives 1 + (4*5 - (1-5)*2)/7 = 1 + 28/7 = 5. TotalDays
			// keeps fractions when the times of day differ, and the final cast truncates.
			double totalDeterminateDays = 1 + ((dateTimeEnd - dateTimeStart).TotalDays * 5 - (int)(dateTimeStart.DayOfWeek - dateTimeEnd.DayOfWeek) * 2) / 7;

			// Without these two steps, a Saturday end or a Sunday start counts one weekday too
			// many; for example, Monday to Saturday gives 1 + (25 + 10)/7 = 6 before the
			// decrement.
			if (dateTimeEnd.DayOfWeek == DayOfWeek.Saturday)
				totalDeterminateDays--;
			if (dateTimeStart.DayOfWeek == DayOfWeek.Sunday)
				totalDeterminateDays--;

			return (int)totalDeterminateDays;
		}

		public static int GetWeekDaysCount(DateTime dateTimeStart, DateTime dateTimeEnd, DateTime[] excludedDays) {
			// Starts from the inclusive day count and subtracts each Saturday and Sunday, then
			// each weekday listed in excludedDays.
			int totalDays = (int)(dateTimeEnd - dateTimeStart).TotalDays + 1;

			int i = 0;
			for (DateTime date = dateTimeStart; date <= dateTimeEnd; date = date.AddDays(1)) {
				if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday) {
					totalDays--;
				} else {
					// A null excludedDays removes only weekends. A match needs exact DateTime
					// equality including the time of day, and loop dates keep dateTimeStart's
					// time. The break keeps a date listed twice from being subtracted twice.
					for (i = 0; excludedDays != null && i < excludedDays.Length; i++) {
						if (date == excludedDays[i]) {
							totalDays--;
							break;
						}
					}
				}
			}

			return totalDays;
		}
		public static int GetWeekendDaysCount(DateTime dateTimeStart, DateTime dateTimeEnd) {
			var count = 0;
			var span = dateTimeEnd - dateTimeStart;

			// Visits span.Days + 1 dates starting at dateTimeStart; when dateTimeEnd is a whole
			// day or more before it, span.Days is negative and the count stays 0.
			for (int i = 0; i <= span.Days; i++) {
				var day = dateTimeStart.AddDays(i).DayOfWeek;
				if (day == DayOfWeek.Sunday || day == DayOfWeek.Saturday)
					count++;
			}

			return count;
		}

		public static string GetMonthName(DateTime dateTime) {
			// The "MMMM" format gives the full month name in the current culture.
			return dateTime.ToString("MMMM");
		}

		public static int GetWeekNumber(DateTime dateTime) {
			DateTime firstDayOfYear = DateTimeTools.GetFirstDayOfYear(dateTime);

			// Indexed by the DayOfWeek of 1 January (Sunday = 0), the offset makes weeks run
			// Monday to Sunday. The week holding 1 January is week 1 only when that day is Monday
			// to Thursday. For example, a Thursday gives (0 + 10)/7 = 1, while a Friday gives (0 +
			// 4)/7 = 0.
			int[] weekOffset = new int[] { 6, 7, 8, 9, 10, 4, 5 };
			int weekNumber = (dateTime.Subtract(firstDayOfYear).Days + weekOffset[(int)firstDayOfYear.DayOfWeek]) / 7;

			switch (weekNumber) {
				case 0:
					// Days before the year's first numbered week take the week number of 31
					// December of the previous year.
					return DateTimeTools.GetWeekNumber(firstDayOfYear.AddDays(-1));
				case 53:
					// A result of 53 becomes 1 when 31 December's DayOfWeek value is below
					// Thursday, which with Sunday = 0 means Sunday through Wednesday.
					if (DateTimeTools.GetLastDayOfYear(dateTime).DayOfWeek < DayOfWeek.Thursday)
						return 1;
					else
						return weekNumber;
				default:
					return weekNumber;
			}
		}

        /// <summary>
        /// On equal values dateTime2 is returned; DateTime comparison uses ticks only and ignores
        /// Kind.
        /// </summary>
        public static DateTime Min(DateTime dateTime1, DateTime dateTime2) {
            if (dateTime1 < dateTime2)
                return dateTime1;

            return dateTime2;
        }

        /// <summary>
        /// On equal values dateTime2 is returned; as in Min, Kind plays no part in the comparison.
        /// </summary>
        public static DateTime Max(DateTime dateTime1, DateTime dateTime2) {
            if (dateTime1 > dateTime2)
                return dateTime1;

            return dateTime2;
        }

        public static int GetTimeSpanInMonths(DateTime dateTimeStart, DateTime dateTimeEnd) {
            // Counts the month boundaries crossed and ignores the day: 31 January to 1 February
            // gives 1, and 1 to 31 January gives 0. The result is negative when dateTimeEnd falls
            // in an earlier month.
            return dateTimeEnd.Month - dateTimeStart.Month + 12 * (dateTimeEnd.Year - dateTimeStart.Year);
        }
    }

	/// <summary>
	/// Each extension calls the DateTimeTools method of the same name, or that name with a Get
	/// prefix, and adds no logic.
	/// </summary>
	public static class DateTimeExtensions {
		public static DateTime StartOfDay(this DateTime dateTime) {
			return DateTimeTools.GetStartOfDay(dateTime);
		}
		public static DateTime EndOfDay(this DateTime dateTime) {
			return DateTimeTools.GetEndOfDay(dateTime);
		}
		public static DateTime StartOfWeek(this DateTime dateTime) {
			return DateTimeTools.GetStartOfWeek(dateTime);
		}
		public static DateTime EndOfWeek(this DateTime dateTime) {
			return DateTimeTools.GetEndOfWeek(dateTime);
		}
		public static DateTime FirstWorkingDay(this DateTime dateTime) {
			return DateTimeTools.GetFirstWorkingDay(dateTime);
		}
		public static DateTime LastWorkingDay(this DateTime dateTime) {
			return DateTimeTools.GetLastWorkingDay(dateTime);
		}
		public static DateTime FirstDayOfWeek(this DateTime dateTime, DayOfWeek startOfWeek) {
            return DateTimeTools.GetFirstDayOfWeek(dateTime, startOfWeek);
		}
		public static DateTime FirstDayOfWeek(this DateTime dateTime) {
            return DateTimeTools.GetFirstDayOfWeek(dateTime);
		}
		public static DateTime LastDayOfWeek(this DateTime dateTime, DayOfWeek startOfWeek) {
            return DateTimeTools.GetLastDayOfWeek(dateTime, startOfWeek);
		}
		public static DateTime LastDayOfWeek(this DateTime dateTime) {
            return DateTimeTools.GetLastDayOfWeek(dateTime);
		}
		public static DateTime FirstDayOfMonth(this DateTime dateTime) {
			return DateTimeTools.GetFirstDayOfMonth(dateTime);
		}
		public static DateTime LastDayOfMonth(this DateTime dateTime) {
			return DateTimeTools.GetLastDayOfMonth(dateTime);
		}
		public static DateTime FirstDayOfYear(this DateTime dateTime) {
			return DateTimeTools.GetFirstDayOfYear(dateTime);
		}
		public static DateTime LastDayOfYear(this DateTime dateTime) {
			return DateTimeTools.GetLastDayOfYear(dateTime);
		}
		public static int WeekDaysCount(this DateTime dateTimeStart, DateTime dateTimeEnd) {
			return DateTimeTools.GetWeekDaysCount(dateTimeStart, dateTimeEnd);
		}
		public static int WeekDaysCount(this DateTime dateTimeStart, DateTime dateTimeEnd, DateTime[] excludedDays) {
			return DateTimeTools.GetWeekDaysCount(dateTimeStart, dateTimeEnd, excludedDays);
		}
		public static int WeekendDaysCount(this DateTime dateTimeStart, DateTime dateTimeEnd) {
			return DateTimeTools.GetWeekendDaysCount(dateTimeStart, dateTimeEnd);
		}
		public static string MonthName(this DateTime dateTime) {
			return DateTimeTools.GetMonthName(dateTime);
		}
		public static int WeekNumber(this DateTime dateTime) {
			return DateTimeTools.GetWeekNumber(dateTime);
		}
		public static DateTime Min(this DateTime dateTime1, DateTime dateTime2) {
            return DateTimeTools.Min(dateTime1, dateTime2);		
        }
        public static DateTime Max(this DateTime dateTime1, DateTime dateTime2) {
            return DateTimeTools.Max(dateTime1, dateTime2);
        }
        public static int TimeSpanInMonths(this DateTime dateTimeStart, DateTime dateTimeEnd) {
            return DateTimeTools.GetTimeSpanInMonths(dateTimeStart, dateTimeEnd);
        }
	}
}
