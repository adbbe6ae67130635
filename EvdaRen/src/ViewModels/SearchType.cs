namespace EvdaRen.ViewModels
{
    /// <summary>
    /// Which events a search looks in.
    /// </summary>
    public enum SearchType
    {
        Line,
        Live
    }
}
