// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinSchedule): the calendar
// information behind a schedule: the days of the week with their working hours, the active day and the tasks.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinSchedule
{
    /// <summary>One day of the week and its working hours.</summary>
    public class DayOfWeek
    {
        internal DayOfWeek(System.DayOfWeek day)
        {
            DayOfTheWeek = day;
            IsWorkDay = day != System.DayOfWeek.Saturday && day != System.DayOfWeek.Sunday;
            WorkDayStartTime = DateTime.MinValue.AddHours(9);
            WorkDayEndTime = DateTime.MinValue.AddHours(17);
            Enabled = true;
            Visible = true;
            LongDescription = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day);
            ShortDescription = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(day);
        }

        public System.DayOfWeek DayOfTheWeek { get; private set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public string LongDescription { get; set; }
        public string ShortDescription { get; set; }
        public bool IsWorkDay { get; set; }
        public DateTime WorkDayStartTime { get; set; }
        public DateTime WorkDayEndTime { get; set; }
    }

    public class DaysOfWeekCollection : IEnumerable<DayOfWeek>
    {
        private readonly List<DayOfWeek> mDays = new List<DayOfWeek>();

        internal DaysOfWeekCollection()
        {
            for (int i = 0; i < 7; i++) mDays.Add(new DayOfWeek((System.DayOfWeek)i));
        }

        public IEnumerator<DayOfWeek> GetEnumerator() { return mDays.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mDays.GetEnumerator(); }
    }

    /// <summary>A date of the calendar.</summary>
    public class Day
    {
        private readonly UltraCalendarInfo mCalendar;

        internal Day(UltraCalendarInfo calendar, DateTime date)
        {
            mCalendar = calendar;
            Date = date.Date;
        }

        internal DateTime Date { get; private set; }

        /// <summary>Clears what was set on the day: it stops being the calendar's active day.</summary>
        public void Reset()
        {
            if (mCalendar.ActiveDay == this) mCalendar.ActiveDay = null;
        }
    }

    public class TaskBarSettings
    {
        internal TaskBarSettings() { }

        private Appearance mBarAppearance;

        public Appearance BarAppearance { get { return mBarAppearance ?? (mBarAppearance = new Appearance()); } set { mBarAppearance = value; } }
    }

    public class TaskTimelineSettings
    {
        internal TaskTimelineSettings() { }

        private readonly TaskBarSettings mBarSettings = new TaskBarSettings();
        private readonly TaskBarSettings mBarSettingsSummary = new TaskBarSettings();

        public TaskBarSettings BarSettings { get { return mBarSettings; } }
        public TaskBarSettings BarSettingsSummary { get { return mBarSettingsSummary; } }
    }

    public class TaskGridSettings
    {
        internal TaskGridSettings() { }

        private Appearance mRowAppearance;

        public Appearance RowAppearance { get { return mRowAppearance ?? (mRowAppearance = new Appearance()); } set { mRowAppearance = value; } }

        public void ResetRowAppearance() { mRowAppearance = null; }
    }

    /// <summary>A task of a schedule, with its child tasks.</summary>
    public class Task
    {
        private readonly TasksCollection mTasks = new TasksCollection();
        private readonly TaskTimelineSettings mTimelineSettings = new TaskTimelineSettings();
        private readonly TaskGridSettings mGridSettings = new TaskGridSettings();

        public Task() { }

        public object Id { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool Milestone { get; set; }
        public bool IsSummary { get { return mTasks.Count > 0; } }
        /// <summary>The data source row the task was made from, when bound.</summary>
        public object BindingListObject { get; set; }
        public TasksCollection Tasks { get { return mTasks; } }
        public TaskTimelineSettings TimelineSettings { get { return mTimelineSettings; } }
        public TaskGridSettings GridSettings { get { return mGridSettings; } }
    }

    /// <summary>
    /// This stub has no way to add tasks, so every task collection stays empty and IsSummary is
    /// always false, unlike the suite's collection, which has Add methods.
    /// </summary>
    public class TasksCollection : IEnumerable<Task>
    {
        private readonly List<Task> mTasks = new List<Task>();

        internal TasksCollection() { }

        internal int Count { get { return mTasks.Count; } }

        public IEnumerator<Task> GetEnumerator() { return mTasks.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mTasks.GetEnumerator(); }
    }

    public class UltraCalendarInfo : System.ComponentModel.Component
    {
        private readonly DaysOfWeekCollection mDaysOfWeek = new DaysOfWeekCollection();
        private readonly TasksCollection mTasks = new TasksCollection();
        private readonly Dictionary<DateTime, Day> mDays = new Dictionary<DateTime, Day>();

        public UltraCalendarInfo() { }

        public DaysOfWeekCollection DaysOfWeek { get { return mDaysOfWeek; } }

        public TasksCollection Tasks { get { return mTasks; } }

        public Day ActiveDay { get; set; }

        /// <summary>The day of <paramref name="date"/>; made when <paramref name="create"/> is set, else null until then.</summary>
        public Day GetDay(DateTime date, bool create)
        {
            Day day;
            if (!mDays.TryGetValue(date.Date, out day) && create)
            {
                day = new Day(this, date);
                mDays.Add(date.Date, day);
            }
            return day;
        }
    }
}
