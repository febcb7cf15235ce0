/*
 * Code-behind for a master-detail page whose layout is declared in compiled XAML.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : MasterDetailPage
	{
		public MenuPage()
		{
			// Builds the XAML-declared elements; they are unavailable before this call.
			InitializeComponent();
		}
	}
}
