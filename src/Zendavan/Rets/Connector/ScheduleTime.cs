/*
 * Holds one schedule entry (a frequency, a start time and a slate in minutes) and computes the
 * task's next run from it. For the fixed-interval frequencies, NextRun lays a grid of slots one
 * interval apart through the start time. It takes the first slot at or after the current time
 * minus the slate, and moves one interval on if the last run already reached it. Monthly and
 * yearly runs use the start's day, clamped to the month's length, at its hour and minute, and
 * depend only on the current time. The result is cut to whole minutes.
 */
using System;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Serialization of this class stores its three private fields by name.
	/// </summary>
	[Serializable]
	public class ScheduleTime
	{
		private Frequency	frequency;
		private DateTime	time;
		/// <summary>
		/// Grace in minutes: NextRun can still return a slot up to this far in the past if the last
		/// run has not reached it; the monthly and yearly cases ignore it.
		/// </summary>
		private int			slate;

		public ScheduleTime(Frequency frequency, DateTime time, int slate) 
		{
			this.frequency = frequency;
			this.time = time;
			this.slate = slate;
		}

		public Frequency Frequency 
		{
			get { return frequency; }
			set { frequency = value; }
		}
		public DateTime Time 
		{
			get { return time; }
			set { time = value; }
		}
		public int Slate 
		{
			get { return slate; }
			set { slate = value; }
		}

		/// <summary>
		/// Shorter intervals get a smaller grace: 2 minutes for 5-minute runs, 3 for 10 to 20
		/// minutes, and 5 for everything else.
		/// </summary>
		public static int DefaultSlate(Frequency freq) 
		{
			switch (freq) 
			{
				case Frequency.a5min: return 2;
				case Frequency.a10min: return 3;
				case Frequency.a15min: return 3;
				case Frequency.a20min: return 3;
				case Frequency.a30min: return 5;
				default: return 5;
			}
		}

		public DateTime NextRun(DateTime LastRun)
        {
            // Read once so every comparison below uses the same instant.
            DateTime CurrentTime = DateTime.Now;
            DateTime LocalLastRun = LastRun;
            //this is defined so that class will store the date and the time entered by the user at
            //the interface.
            DateTime StartTime = new DateTime(time.Year, time.Month, 
                time.Day, time.Hour, time.Minute, 0);
            //NextRun variable is  defined which is the output of the function NextRun. 
            DateTime NextRun = DateTime.Now;
            //This variable takes time including seconds.It has been defined so that we can get the 
            //exact date on which the task should now run.
            DateTime LocalTaskStartTime = DateTime.Now;

            //This variable stores the current time which will be used to compare time.
            DateTime LocalCurrentTime = DateTime.Now;
            //number of minutes time-shift
            int FiveTenNumShiftMins = slate;
            //interval between two jobs
            TimeSpan Interval;
            Interval = new TimeSpan();
            int j;
            //This variable is defined so that we can read the time when less than 5 or 10 min is left
            //so that required shifting can be done.
            TimeSpan RemainingTime;
            RemainingTime = new TimeSpan();
            // A Frequency not handled here leaves LocalTaskStartTime at DateTime.Now, so the
            // result is the current minute.
            switch (this.Frequency)
            {
                // Worked case with start 08:00, slate 2 and now 10:06: the shifted time is 10:04
                // and TimeDiff is -124 minutes. Then -124/5 = -24.8 floors to -25, RemainingTime
                // is -125 minutes, and the slot is 08:00 + 125 minutes = 10:05, one minute in the
                // past but within the slate.
                case Frequency.a5min:

                    Interval = new TimeSpan(0, 5, 0);
                    //This variable stores the time difference between scheduled time and current time.
                    TimeSpan TimeDiff2;
                    // Moving now back by the slate means a slot that passed within the last slate
                    // minutes still counts as due.
                    TimeDiff2 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    //The above line calculate the difference and store it in Tdiff2 variable.
                    j = (int)(System.Math.Floor((float)TimeDiff2.TotalMinutes / (float)Interval.TotalMinutes));
                    // Flooring a negative quotient rounds away from zero, so subtracting interval
                    // times j lands on the first slot at or after the shifted time; a shifted time
                    // exactly on a slot keeps that slot.
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    // A last run at or after the chosen slot, seconds included, means it already
                    // ran, so the next slot follows; a LastRun of 10:05:20 turns 10:05 into 10:10.
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddMinutes(5);
                    break;
                // Every interval case below repeats the 5-minute steps with its own length. A
                // start time in the future gives the same slots, since the grid also extends
                // backwards from it.
                case Frequency.a10min:
                    Interval = new TimeSpan(0, 10, 0);
                    TimeSpan TimeDiff3;
                    TimeDiff3 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff3.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddMinutes(10);
                    break;
                case Frequency.a15min:
                    Interval = new TimeSpan(0, 15, 0);
                    TimeSpan TimeDiff4;
                    TimeDiff4 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff4.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddMinutes(15);
                    break;

                case Frequency.a20min:
                    Interval = new TimeSpan(0, 20, 0);
                    TimeSpan TimeDiff5;
                    TimeDiff5 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff5.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddMinutes(20);
                    break;
                case Frequency.a30min:
                    Interval = new TimeSpan(0, 30, 0);
                    TimeSpan TimeDiff6;
                    TimeDiff6 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff6.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddMinutes(30);
                    break;
                case Frequency.hourly:
                    Interval = new TimeSpan(1, 0, 0);
                    TimeSpan TimeDiff7;
                    TimeDiff7 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff7.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddHours(1);
                    break;
                // Hourly and multi-hour slots are counted from the start time's minute: a start at
                // 08:20 with 3-hour runs gives 11:20, 14:20 and so on, and also 05:20 and 02:20
                // before it.
                case Frequency.a3hrs:
                    Interval = new TimeSpan(3, 0, 0);
                    TimeSpan TimeDiff8;
                    TimeDiff8 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff8.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddHours(3);
                    break;

                case Frequency.a6hrs:
                    Interval = new TimeSpan(6, 0, 0);
                    TimeSpan TimeDiff9;
                    TimeDiff9 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff9.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddHours(6);
                    break;
                case Frequency.a12hrs:
                    Interval = new TimeSpan(12, 0, 0);
                    TimeSpan TimeDiff10;
                    TimeDiff10 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff10.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddHours(12);
                    break;
                // Daily with start 08:00 and the default slate of 5: at 08:03, today's 08:00 is
                // still returned unless LastRun reached it. At 08:06, the shifted time 08:01 has
                // passed it, so the next day's 08:00 is returned.
                case Frequency.daily:
                    Interval = new TimeSpan(1, 0, 0, 0);
                    TimeSpan TimeDiff11;
                    TimeDiff11 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff11.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddDays(1);
                    break;
                case Frequency.weekly:
                    // The weekday comes from the start time, since the slots are whole weeks from
                    // it.
                    Interval = new TimeSpan(7, 0, 0, 0);
                    TimeSpan TimeDiff12;
                    TimeDiff12 = StartTime.Subtract(CurrentTime.AddMinutes(-FiveTenNumShiftMins));
                    j = (int)(System.Math.Floor((float)TimeDiff12.TotalMinutes / (float)Interval.TotalMinutes));
                    RemainingTime = new TimeSpan(0, (int)Interval.TotalMinutes * j, 0);
                    LocalTaskStartTime = StartTime.Subtract(RemainingTime);
                    if (LocalLastRun >= LocalTaskStartTime)
                        LocalTaskStartTime = LocalTaskStartTime.AddDays(7);
                    break;
                // Monthly: this month's slot falls on the start's day, clamped to the month's
                // length, at the start's hour and minute; LastRun and the slate are not used.
                case Frequency.monthly:
                    LocalCurrentTime = new DateTime(CurrentTime.Year, CurrentTime.Month, Math.Min(StartTime.Day,
                        DateTime.DaysInMonth(CurrentTime.Year, CurrentTime.Month)), StartTime.Hour, StartTime.Minute, 0);
                    // A slot equal to now counts as passed and moves to the next month.
                    if (LocalCurrentTime <= CurrentTime)
                    {
                        // Only the year and month of the following month are taken, and the day is
                        // clamped from the start's day again, so a start day of 31 falls on the
                        // last day of a shorter month and returns to 31 later.
                        LocalTaskStartTime = new DateTime(LocalCurrentTime.AddMonths(1).Year, LocalCurrentTime.AddMonths(1).Month, Math.Min(StartTime.Day,
                            DateTime.DaysInMonth(LocalCurrentTime.AddMonths(1).Year, LocalCurrentTime.AddMonths(1).Month)), StartTime.Hour, StartTime.Minute, 0);
                    }
                    else if (LocalCurrentTime > CurrentTime)
                    {
                        LocalTaskStartTime = LocalCurrentTime;
                    }

                    break;
                case Frequency.yearly:
                    // The day is clamped to the month's length, so a 29 February start runs on 28 February in a non-leap year.
                    LocalCurrentTime = new DateTime(CurrentTime.Year, StartTime.Month, Math.Min(StartTime.Day,
                        DateTime.DaysInMonth(CurrentTime.Year, StartTime.Month)), StartTime.Hour, StartTime.Minute, 0);
                    if (LocalCurrentTime <= CurrentTime)
                    {
                        // Next year's slot is clamped again, so a leap year gets its 29 February back.
                        LocalTaskStartTime = new DateTime(CurrentTime.Year + 1, StartTime.Month, Math.Min(StartTime.Day,
                            DateTime.DaysInMonth(CurrentTime.Year + 1, StartTime.Month)), StartTime.Hour, StartTime.Minute, 0);
                    }

                    // Complements the check above, so exactly one branch sets the slot.
                    if (LocalCurrentTime > CurrentTime)
                    {
                        LocalTaskStartTime = LocalCurrentTime;
                    }
                    break;
            }
            // Drops seconds and fractions, including those DateTime.Now carries in the unhandled
            // case.
            NextRun = new DateTime(LocalTaskStartTime.Year, LocalTaskStartTime.Month, LocalTaskStartTime.Day, LocalTaskStartTime.Hour, LocalTaskStartTime.Minute, 0);
            return NextRun;
        }
	}
}
