/*
 * Code-behind page whose constructor just loads the content declared in its XAML.
 */
using CALVIRIX.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views {
	public partial class StdHB_CLBPage : ContentPage {
		public StdHB_CLBPage() {
			InitializeComponent();
		}
	}
}
