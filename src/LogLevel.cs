/// <summary>
/// Severity levels numbered from Info at 1 through NoLog at 4.
/// </summary>
public enum LogLevel
{
    Info = 1,
    Waring = 2,
    Error = 3,
    NoLog = 4,
}
