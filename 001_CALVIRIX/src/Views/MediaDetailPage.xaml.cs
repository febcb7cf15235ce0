/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds its compiled XAML layout.
 */
using CALVIRIX.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaDetailPage : ContentPage
    {
        public MediaDetailPage()
        {
            InitializeComponent();
        }
    }
}
