/*
 * Defines a Xamarin.Forms page whose layout comes from compiled XAML, with no logic of its own.
 */
using CALVIRIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPMyRequestPage : ContentPage
    {
        public SPMyRequestPage()
        {
            // Builds the XAML-defined elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
