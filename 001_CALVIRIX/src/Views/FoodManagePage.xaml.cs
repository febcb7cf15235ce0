/*
 * Code-behind for a XAML-compiled Xamarin.Forms page; its constructor just loads the layout.
 */
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodManagePage : ContentPage
	{
		public FoodManagePage()
		{
			// Must run before any element named in the XAML is used.
			InitializeComponent();
		}
    }
}
