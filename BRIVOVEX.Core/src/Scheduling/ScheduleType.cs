namespace BRIVOVEX.Core.DataManager
{
    /// <summary>
    /// The schedule types (NFY_Schedule.ScheduleTypeID), numbered as the schedule editor shows
    /// their panels and as ScheduleValidation checks them.
    /// </summary>
    public enum ScheduleType : long
    {
        TimeInterval = 1,
        Daily = 2,
        MonthOnDate = 3,
        MonthOnOccurrence = 4,
        Weekly = 5
    }
}
