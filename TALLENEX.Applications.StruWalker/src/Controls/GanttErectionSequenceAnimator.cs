/*
 * Replays a construction schedule in the 3D view. GenerateErectionSequenceFromGanttChart turns the
 * Gantt calendar's tasks into fade-in windows for their linked entities, at one animation second
 * per schedule day. Each Update call advances a clock that fades entities in, highlights tasks in
 * progress and moves the calendar's active day. Generation must run before the animation starts,
 * since it stores the calendar and timing table that Update and OnAnimationStopped read. Stopping
 * clears every task highlight and moves the active day to the calendar's day for DateTime.MinValue
 * when the calendar returns one.
 */
using System;
using System.Collections.Generic;

using TALLENEX.Shared.Graphics3D;
using Infragistics.Win.UltraWinSchedule;
using System.Drawing;
using System.Threading;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class GanttErectionSequenceAnimator : BaseSequenceAnimator
    {
        /// <summary>
        /// Span from the earliest task start to the latest task end; its whole Days count is also
        /// the number of animation seconds during which a calendar date is shown.
        /// </summary>
        private TimeSpan mProjectLength;

        /// <summary>
        /// Null until GenerateErectionSequenceFromGanttChart runs, so Update and OnAnimationStopped
        /// depend on that call coming first.
        /// </summary>
        private UltraCalendarInfo mSequenceCalendar;

        /// <summary>
        /// Fade-in window and linked entities per task, plus one extra entry keyed by a newly
        /// created Task for entities with no task.
        /// </summary>
        private Dictionary<Task, EntityTimeSequence> mTaskTimings = new Dictionary<Task, EntityTimeSequence>();

        /// <summary>
        /// The bounds start at opposite extremes so the first task scanned replaces both.
        /// </summary>
        private DateTime mStartDate = DateTime.MaxValue;
        private DateTime mEndDate = DateTime.MinValue;

        public GanttErectionSequenceAnimator(StruWalkerControl struWalkerControl)
            : base(struWalkerControl)
        {
        }

        /// <summary>
        /// True once a generation has filled the table; a false return from generation leaves any
        /// earlier table in place.
        /// </summary>
        public bool ErectionSequenceDefined
        {
            get { return mTaskTimings.Count > 0;}
        }

        /// <summary>
        /// Builds the timing table from the calendar's tasks and resets the animation clock;
        /// returns false without touching the table when the earliest start equals the latest end.
        /// </summary>
        public bool GenerateErectionSequenceFromGanttChart(GanttChartDocument document, UltraCalendarInfo calendar)
        {
            mSequenceCalendar = calendar;

            mStartDate = DateTime.MaxValue;
            mEndDate = DateTime.MinValue;

            // Only the calendar's Tasks collection sets the bounds; subtasks are not scanned here.
            foreach (Task task in mSequenceCalendar.Tasks)
            {
                if (task.StartDateTime.Ticks < mStartDate.Ticks) { mStartDate = task.StartDateTime; }
                if (task.EndDateTime.Ticks > mEndDate.Ticks) { mEndDate = task.EndDateTime; }
            }

            mProjectLength = mEndDate.Subtract(mStartDate);
            if (mProjectLength == TimeSpan.Zero) { return false; }

            //set the total animation time as the project length + some extra time
            //to allow for all assemblies to fade in
            TimeSpan totalTime = TimeSpan.FromSeconds(mProjectLength.Days);
            // Example: a project spanning 30 days 6 hours gives 30 s plus these 3 s, so 33 s in
            // total.
            TimeSpan extraTime = TimeSpan.FromSeconds(3);

            // The table is cleared only after the zero-length check has passed.
            mTaskTimings.Clear();
            foreach (Task task in mSequenceCalendar.Tasks)
            {
                EntityTimeSequence timeSequence;

                TimeSpan taskMetadata = task.StartDateTime.Subtract(mStartDate);
                // Only the whole Days part counts, so a task starting 10 days 18 hours after the
                // project start begins fading at 10 s.
                timeSequence.StartFadeInTime = TimeSpan.FromSeconds(taskMetadata.Days);

                TimeSpan taskMetadataEnd = task.EndDateTime.Subtract(mStartDate);
                timeSequence.EndFadeInTime = TimeSpan.FromSeconds(taskMetadataEnd.Days);

                // Update skips entries whose entity list is null.
                timeSequence.SequenceEntities = document.RetrieveEntities(task.Id);
                // EntityTimeSequence is a struct, since its fields are assigned without
                // construction, so the dictionary stores a copy.
                mTaskTimings[task] = timeSequence;

                //add children
                foreach (Task childTask in task.Tasks)
                {
                    // AddTaskChildrenSequence walks every child of task on its own, and its
                    // indexer assignment replaces an existing key, so repeated walks still leave
                    // one entry per task.
                    AddTaskChildrenSequence(task, document);
                }
            }

            //add the default task with all entities that cannot be found in the gantt chart
            EntityTimeSequence rootTimeSequence;
            rootTimeSequence.StartFadeInTime = TimeSpan.Zero;
            // Spans the whole project so entities without a task fade in steadily from the first
            // second to the last project day.
            rootTimeSequence.EndFadeInTime = TimeSpan.FromSeconds(mEndDate.Subtract(mStartDate).Days);
            rootTimeSequence.SequenceEntities = document.RetrieveEntities(Guid.Empty);
            mTaskTimings.Add(new Task(), rootTimeSequence);

            AnimationTime = TimeSpan.Zero;
            // Restarting the clock at zero makes the next Update play from the first frame.
            AnimationTotalTime = totalTime + extraTime;

            return true;
        }

        /// <summary>
        /// Records a timing entry for every descendant of parent, depth first, with the same
        /// day-to-second mapping used for top-level tasks.
        /// </summary>
        private void AddTaskChildrenSequence(Task parent, GanttChartDocument document)
        {
            // Declared once and reused across iterations; this works because each store into the
            // dictionary copies the struct.
            EntityTimeSequence timeSequence;

            foreach (Task childTask in parent.Tasks)
            {
                TimeSpan taskMetadata = childTask.StartDateTime.Subtract(mStartDate);
                timeSequence.StartFadeInTime = TimeSpan.FromSeconds(taskMetadata.Days);

                TimeSpan taskMetadataEnd = childTask.EndDateTime.Subtract(mStartDate);
                timeSequence.EndFadeInTime = TimeSpan.FromSeconds(taskMetadataEnd.Days);

                timeSequence.SequenceEntities = document.RetrieveEntities(childTask.Id);

                mTaskTimings[childTask] = timeSequence;
                AddTaskChildrenSequence(childTask, document);
            }
        }

        /// <summary>
        /// Every fade, highlight and date is recomputed from AnimationTime alone, so the result
        /// does not depend on earlier frames.
        /// </summary>
        public override void Update(TimeSpan elapsedTime)
        {
            if (!Enabled) { return; }

            if (AnimationTime < AnimationTotalTime)
            {
                // Example: 0.05 s elapsed at a speed modifier of 2 adds 0.1 s, a tenth of a
                // schedule day.
                AnimationTime += TimeSpan.FromSeconds(elapsedTime.TotalSeconds * AnimationSpeedModifier);

                foreach (KeyValuePair<Task, EntityTimeSequence> taskTiming in mTaskTimings)
                {
                    //update the alpha values of the entity's
                    //between the specified start and end intervals
                    if (taskTiming.Value.SequenceEntities != null)
                    {
                        // Fraction of the task window already passed, clamped below; for a window
                        // from 10 s to 20 s and a clock at 15 s this is 0.5.
                        double transparency = ((AnimationTime - taskTiming.Value.StartFadeInTime).TotalSeconds /
                                               (taskTiming.Value.EndFadeInTime - taskTiming.Value.StartFadeInTime).TotalSeconds);
                        if (transparency < 0) { transparency = 0; }
                        if (transparency > 1) { transparency = 1; }

                        // The cast truncates, so 0.5 gives 127; entities get 0 before their window
                        // and 255 after it.
                        taskTiming.Value.SequenceEntities.ForEach((x) => x.Transparency = (byte)(transparency * 255));
                    }

                    //update the task colors for the gantt chart
                    if (taskTiming.Key.BindingListObject != null)
                    {
                        // Strict comparisons: a task is highlighted only strictly inside its
                        // window, and at either edge it falls to the reset branch.
                        if(AnimationTime > taskTiming.Value.StartFadeInTime &&
                           AnimationTime < taskTiming.Value.EndFadeInTime)
                        {
                            StruWalkerControl.BringTaskIntoView(taskTiming.Key);

                            // Summary tasks use the summary bar settings and ordinary tasks the
                            // normal bar settings; milestones are left unchanged in both branches.
                            if (taskTiming.Key.IsSummary)
                            {
                                taskTiming.Key.TimelineSettings.BarSettingsSummary.BarAppearance.BackColor = Color.Gainsboro;
                                taskTiming.Key.TimelineSettings.BarSettingsSummary.BarAppearance.BackColor2 = Color.Yellow;
                                taskTiming.Key.GridSettings.RowAppearance.BackColor = Color.Yellow;

                            }
                            else if (!taskTiming.Key.Milestone)
                            {
                                taskTiming.Key.TimelineSettings.BarSettings.BarAppearance.BackColor = Color.Gainsboro;
                                taskTiming.Key.TimelineSettings.BarSettings.BarAppearance.BackColor2 = Color.Yellow;
                                taskTiming.Key.GridSettings.RowAppearance.BackColor = Color.Yellow;
                            }
                        }
                        else
                        {
                            if (taskTiming.Key.IsSummary)
                            {
                                taskTiming.Key.TimelineSettings.BarSettingsSummary.BarAppearance.ResetBackColor();
                                taskTiming.Key.TimelineSettings.BarSettingsSummary.BarAppearance.ResetBackColor2();
                                taskTiming.Key.GridSettings.ResetRowAppearance();
                            }
                            else if (!taskTiming.Key.Milestone)
                            {
                                taskTiming.Key.TimelineSettings.BarSettings.BarAppearance.ResetBackColor();
                                taskTiming.Key.TimelineSettings.BarSettings.BarAppearance.ResetBackColor2();
                                taskTiming.Key.GridSettings.ResetRowAppearance();
                            }
                        }
                    }

                    // This step sits inside the task loop and does not depend on the current
                    // entry, so every entry repeats the same result.
                    if (AnimationTime < TimeSpan.FromSeconds(mProjectLength.Days))
                    {
                        // Reverses the day-to-second mapping with fractions kept: a clock of 4.5 s
                        // gives the project start plus 4.5 days.
                        DateTime newDate = mStartDate.Add(TimeSpan.FromDays(AnimationTime.TotalSeconds));
                        Day calendarDay = mSequenceCalendar.GetDay(newDate, true);

                        if (calendarDay != null)
                        {
                            mSequenceCalendar.ActiveDay = calendarDay;
                            // Formatted with the current thread's UI culture, so day and month
                            // names follow that culture.
                            StruWalkerControl.SequenceDisplayDate = newDate.ToString("dddd dd MMMM yyyy", System.Threading.Thread.CurrentThread.CurrentUICulture);
                        }
                    }
                    else
                    {
                        // Past the project length the active day is reset and the date cleared,
                        // while the 3 s tail lets the remaining fades finish.
                        mSequenceCalendar.ActiveDay.Reset();
                        StruWalkerControl.SequenceDisplayDate = String.Empty;
                    }
                }

                // The view is redrawn once per Update, after all transparencies are set.
                StruWalkerControl.View3DControl.Invalidate();
            }
            else
            {
                // At or past the total time the clock wraps to zero without updating anything, so
                // the next call replays from the start.
                AnimationTime = TimeSpan.Zero;
            }
        }

        protected override void OnAnimationStarted()
        {
        }

        /// <summary>
        /// mSequenceCalendar is read without a null check, so a generation must have run before the
        /// animation stops.
        /// </summary>
        protected override void OnAnimationStopped()
        {
            Day calendarDay = mSequenceCalendar.GetDay(DateTime.MinValue, true);
            if (calendarDay != null)
            {
                mSequenceCalendar.ActiveDay = calendarDay;
            }

            ResetGanttAppearance(mSequenceCalendar.Tasks);
        }

        /// <summary>
        /// Resets normal and summary bar colors plus row colors on every task regardless of its
        /// type, then recurses into subtasks, so highlights set at any depth are cleared.
        /// </summary>
        private void ResetGanttAppearance(TasksCollection tasks)
        {
            foreach(Task task in tasks)
            {
                task.TimelineSettings.BarSettings.BarAppearance.ResetBackColor();
                task.TimelineSettings.BarSettings.BarAppearance.ResetBackColor2();
                task.TimelineSettings.BarSettingsSummary.BarAppearance.ResetBackColor();
                task.TimelineSettings.BarSettingsSummary.BarAppearance.ResetBackColor2();
                task.GridSettings.RowAppearance.ResetBackColor();
                task.GridSettings.RowAppearance.ResetBackColor2();
                ResetGanttAppearance(task.Tasks);
            }
        }
    }
}
