/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class NotifyPopupPage : ContentPage
    {
        public NotifyPopupPage()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
