/*
 * Code-behind for a compiled XAML page; it only loads its markup.
 */
using CALVIRIX.Helpers;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdHB_VanBanPage : ContentPage {
        public StdHB_VanBanPage() {
            // Named XAML elements stay null until this call.
            InitializeComponent();
        }
    }
}
