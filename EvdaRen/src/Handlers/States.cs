namespace EvdaRen.Handlers
{
    /// <summary>
    /// The states of the main content area; StateContainer shows the content for each.
    /// </summary>
    public enum States
    {
        Normal,
        Loading,
        EmptyList,
        NoData,
        Error,
        NoInternet
    }
}
