/*
 * Xamarin.Forms page whose constructor only loads its XAML layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FoodRecordPage : ContentPage
	{
		public FoodRecordPage()
		{
			InitializeComponent();
		}
	}
}
