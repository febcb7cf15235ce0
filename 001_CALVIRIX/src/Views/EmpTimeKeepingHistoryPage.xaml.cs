/*
 * Xamarin.Forms content page whose layout is compiled from XAML; the constructor only loads that
 * markup.
 */
using CALVIRIX.Helpers;
using Xamarin.CustomControls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpTimeKeepingHistoryPage : ContentPage
    {

        public EmpTimeKeepingHistoryPage()
        {
            // Builds the XAML-defined controls, which must exist before any named element is used.
            InitializeComponent();
        }
    }
}
