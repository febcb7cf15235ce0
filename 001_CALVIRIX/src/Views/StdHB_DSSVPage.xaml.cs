/*
 * Xamarin.Forms page whose constructor builds the layout declared in its XAML.
 */
using CALVIRIX.Helpers;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdHB_DSSVPage : ContentPage
    {
        public StdHB_DSSVPage()
        {
            InitializeComponent();
        }


    }
}
