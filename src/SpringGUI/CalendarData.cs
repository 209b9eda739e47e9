/*
 * Builds the date lists for a calendar view: 42 days for a six-week month grid, the 12 months of a
 * year, and 12 years around a given year.
 */
using System;
using System.Collections.Generic;

namespace SpringGUI
{
    public class CalendarData
    {
        public List<DateTime> Days(DateTime month)
        {
            List<DateTime> days = new List<DateTime>();

            DateTime beginDateTime = new DateTime(month.Year, month.Month, 1);
            DayOfWeek beginWeek = beginDateTime.DayOfWeek;
            int beginInt = (int)beginWeek;
            // Sunday (0) becomes 7, so the grid starts on Sunday. A month that starts on Sunday
            // gets a full leading week of the previous month, and a month that starts on Wednesday
            // gets 3 leading days.
            if (beginInt.Equals(0)) beginInt = 7;

            for (int i = beginInt; i > 0; i--)
                days.Add(beginDateTime.AddDays(-i));

            // This leaves 42 entries in total whatever the start day.
            for (int i = 0; i < 7 * 6 - beginInt; i++)
                days.Add(beginDateTime.AddDays(i));

            return days;
        }

        public List<DateTime> Months(DateTime year)
        {
            List<DateTime> months = new List<DateTime>();

            DateTime beginDateTime = new DateTime(year.Year, 1, 1);
            months.Add(beginDateTime);
            for (int i = 1; i < 12; i++)
                months.Add(beginDateTime.AddMonths(i));

            return months;
        }

        public List<DateTime> Years(DateTime year)
        {
            List<DateTime> years = new List<DateTime>();

            // Year Y gives Y-5 through Y+6.
            for (int i = 5; i > 0; i--)
                years.Add(year.AddYears(-i));

            for (int i = 0; i < 7; i++)
                years.Add(year.AddYears(i));

            return years;
        }
    }
}
