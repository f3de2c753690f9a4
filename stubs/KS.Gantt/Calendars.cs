// Part of the stand-in for the chart control library KS.Gantt (see Items.cs): calendars, their working
// days and hours, and dated exceptions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace KS.Gantt.Calendars
{
    public class Calendar : BaseItemText
    {
        public Calendar()
        {
            Key = Guid.NewGuid().ToString();
            WorkingDays = new WorkingDays();
        }

        public string Key { get; private set; }
        public string Description { get; set; }
        public WorkingDays WorkingDays { get; set; }
        public CalendarExceptionCollection Exceptions { get; set; }

        public void SetWorkingDay(DayOfWeek ADay, bool AWorking)
        {
            WorkingDays.SetWorkingDay(ADay, AWorking);
        }

        public void AddWorkingHour(DayOfWeek ADay, WorkingHour AHour)
        {
            WorkingDays.AddWorkingHour(ADay, AHour);
        }

        /// <summary>The spans of working time on one date: an exception for that date wins over the week.</summary>
        public IEnumerable<WorkingHour> HoursOn(DateTime ADate)
        {
            CalendarException exception = Exceptions == null ? null : Exceptions.LastOrDefault(e => e.Date.Date == ADate.Date);
            if (exception != null)
                return exception.IsWorkingDay && exception.WorkingHours != null ? exception.WorkingHours : new WorkingHourCollection();
            return WorkingDays.IsWorkingDay(ADate.DayOfWeek) ? WorkingDays.WorkingHours(ADate.DayOfWeek) : new WorkingHourCollection();
        }

        /// <summary>Working hours between two moments.</summary>
        public double WorkingHoursBetween(DateTime AStart, DateTime AEnd)
        {
            double hours = 0;
            for (DateTime day = AStart.Date; day < AEnd; day = day.AddDays(1))
                foreach (WorkingHour span in HoursOn(day))
                {
                    DateTime from = day.AddHours(span.StartHour), to = day.AddHours(span.EndHour);
                    if (from < AStart) from = AStart;
                    if (to > AEnd) to = AEnd;
                    if (to > from) hours += (to - from).TotalHours;
                }
            return hours;
        }

        public bool IsWorkingDate(DateTime ADate)
        {
            return HoursOn(ADate).Any();
        }
    }

    public class WorkingDays
    {
        private readonly bool[] mWorking = new bool[7];
        private readonly WorkingHourCollection[] mHours = Enumerable.Range(0, 7).Select(i => new WorkingHourCollection()).ToArray();

        public void SetWorkingDay(DayOfWeek ADay, bool AWorking)
        {
            mWorking[(int)ADay] = AWorking;
        }

        /// <summary>True for a day marked working that has at least one span of hours.</summary>
        public bool IsWorkingDay(DayOfWeek ADay)
        {
            return mWorking[(int)ADay] && mHours[(int)ADay].Count > 0;
        }

        public void AddWorkingHour(DayOfWeek ADay, WorkingHour AHour)
        {
            mHours[(int)ADay].Add(AHour);
        }

        public void ClearWorkingHours(DayOfWeek ADay)
        {
            mHours[(int)ADay].Clear();
        }

        public WorkingHourCollection WorkingHours(DayOfWeek ADay)
        {
            return mHours[(int)ADay];
        }
    }

    public class WorkingHour
    {
        public WorkingHour(double AStartHour, double AEndHour)
        {
            StartHour = AStartHour;
            EndHour = AEndHour;
        }

        public double StartHour { get; set; }
        public double EndHour { get; set; }
    }

    public class WorkingHourCollection : List<WorkingHour> { }

    public class CalendarException
    {
        public DateTime Date { get; set; }
        public bool IsWorkingDay { get; set; }
        public WorkingHourCollection WorkingHours { get; set; }
    }

    public class CalendarExceptionCollection : List<CalendarException> { }
}
