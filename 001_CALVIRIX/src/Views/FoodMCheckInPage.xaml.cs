/*
 * A Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodMCheckInPage : ContentPage
	{
		public FoodMCheckInPage ()
		{
			// Loads the XAML-declared controls; without it the page stays empty.
			InitializeComponent ();
		}
	}
}
