/*
 * Code-behind for a Xamarin.Forms content page whose constructor builds its XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdHB_HoatDongPage : ContentPage
    {
        public StdHB_HoatDongPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
