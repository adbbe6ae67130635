namespace EvdaRen.Converters
{
    /// <summary>
    /// An event's start (unix seconds) to local "dd.MM.yyyy HH:mm": the seconds are cut off, not
    /// rounded, as StringOrDoubleUnixTimeConverter does.
    /// </summary>
    public class SecondsTruncateConverter : StringOrDoubleUnixTimeConverter
    {
    }
}
