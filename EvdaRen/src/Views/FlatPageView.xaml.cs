/*
 * Content view that loads its compiled XAML and binds it to a view model set to the rules page
 * type.
 */
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static EvdaRen.Settings.MainSettings;

namespace EvdaRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FlatPageView : ContentView
	{
		public FlatPageView()
		{
			InitializeComponent();
			BindingContext = new FlatPageViewModel(FlatPageType.Rules);
		}
	}
}
