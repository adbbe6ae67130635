/*
 * Content view that loads its compiled XAML, then binds it to a new JivoPageViewModel when
 * constructed.
 */
using EvdaRen.Controls;
using EvdaRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdaRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JivoPageView : ContentView
	{
		public JivoPageView()
		{
			InitializeComponent();
			BindingContext = new JivoPageViewModel();
		}
	}
}
