namespace FenraLix.Features
{
    /// <summary>
    /// The print quota segments, in the order of the segment labels.
    /// </summary>
    public enum UsageTabEnum
    {
        SummaryTab = 0,
        UsageTab = 1,
        AllowanceTab = 2
    }
}
