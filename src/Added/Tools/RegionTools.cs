// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Globalization;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Kalender- und Regionshilfen.
    /// </summary>
    public static class RegionTools
    {
        /// <summary>
        /// Kalenderwoche nach ISO 8601 (Woche beginnt Montag, Woche 1 enthält den ersten Donnerstag des Jahres).
        /// Ohne Datum 0. Auch als Erweiterungsmethode aufrufbar (<c>MeetingDateTimeFrom.GetIso8601WeekOfYear()</c>).
        /// </summary>
        public static int GetIso8601WeekOfYear(this DateTime? aDate)
        {
            if (!aDate.HasValue)
                return 0;

            DateTime lDate = aDate.Value;
            Calendar lCalendar = CultureInfo.InvariantCulture.Calendar;

            // Montag bis Mittwoch gehören zur selben Woche wie der Donnerstag danach
            DayOfWeek lDay = lCalendar.GetDayOfWeek(lDate);
            if (lDay >= DayOfWeek.Monday && lDay <= DayOfWeek.Wednesday)
                lDate = lDate.AddDays(3);

            return lCalendar.GetWeekOfYear(lDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}
