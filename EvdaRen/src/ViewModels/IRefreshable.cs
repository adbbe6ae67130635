namespace EvdaRen.ViewModels
{
    /// <summary>
    /// A view model that can load its data again, e.g. when the user asks to reload the view.
    /// </summary>
    public interface IRefreshable
    {
        void RefreshData(params object[] data);
    }
}
