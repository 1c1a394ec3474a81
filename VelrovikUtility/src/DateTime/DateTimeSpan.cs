namespace Velrovik.Utility.DateTime
{
    /// <summary>
    /// Calendar difference of two dates as UtilityHelper.CompareDates counts it: whole years, then
    /// whole months, then whole days, then the time of day that is left.
    /// </summary>
    public class DateTimeSpan
    {
        /// <summary>
        /// The counting steps of CompareDates, in their order.
        /// </summary>
        public enum Phase
        {
            Years,
            Months,
            Days,
            Done
        }

        public DateTimeSpan()
        {
        }

        public DateTimeSpan(int years, int months, int days, int hours, int minutes, int seconds, int milliseconds)
        {
            Years = years;
            Months = months;
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Milliseconds = milliseconds;
        }

        public int Years { get; private set; }
        public int Months { get; private set; }
        public int Days { get; private set; }
        public int Hours { get; private set; }
        public int Minutes { get; private set; }
        public int Seconds { get; private set; }
        public int Milliseconds { get; private set; }
    }
}
