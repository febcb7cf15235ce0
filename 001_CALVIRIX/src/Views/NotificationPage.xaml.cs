/*
 * Xamarin.Forms page with no logic of its own; its constructor loads the layout from the matching
 * XAML markup.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class NotificationPage : ContentPage
	{
        public NotificationPage()
		{
			// Named elements from the XAML are null until this call runs.
			InitializeComponent();
		}
    }
}
