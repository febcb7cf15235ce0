/*
 * Xamarin.Forms page whose constructor builds its interface from the paired XAML markup.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdRequestSubmitPage : ContentPage
    {
        public StdRequestSubmitPage()
        {
            InitializeComponent();
        }
    }
}
