/*
 * Xamarin.Forms page code-behind whose constructor just loads the page's XAML layout.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdHB_DoanTNPage : ContentPage
    {
        public StdHB_DoanTNPage()
        {
            // Creates the XAML-declared controls; named elements are unset before this call.
            InitializeComponent();
        }
    }
}
