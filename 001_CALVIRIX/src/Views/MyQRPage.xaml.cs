/*
 * Code-behind for a XAML page compiled at build time, adding no logic beyond its markup.
 */
using CALVIRIX.Helpers;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyQRPage : ContentPage
    {
        public MyQRPage()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
