using Xamarin.Forms;

namespace EvdaRen.Handlers
{
    /// <summary>
    /// Класс для прослушивания событий при смене состояний
    /// </summary>
    public class StateCondition : View
    {
        /// <summary>
        /// These are plain properties, not bindable ones, so they cannot be binding targets.
        /// </summary>
        public object State { get; set; }

        public View Content { get; set; }
    }
}
