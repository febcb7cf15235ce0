/*
 * Xamarin.Forms content page whose controls all come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmpTimerHistoryDetailPage : ContentPage {
		public EmpTimerHistoryDetailPage ()
		{
			// Without this call the page shows none of its XAML-declared content.
			InitializeComponent ();
		}
	}
}
