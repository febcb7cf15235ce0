/*
 * Code-behind for a content page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdHB_CLBDetailPage : ContentPage
    {
        public StdHB_CLBDetailPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
