/*
 * Xamarin.Forms page whose interface comes entirely from its XAML, compiled at build time.
 */
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StdHB_NhaTroPage : ContentPage
	{
		public StdHB_NhaTroPage()
		{
			// Creates the XAML-defined controls; nothing else is set up here.
			InitializeComponent();
		}
	}
}
