/*
 * Xamarin.Forms page with no logic beyond loading its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmpTimerClassPage : ContentPage
	{
		public EmpTimerClassPage()
		{
			InitializeComponent();
		}
	}
}
