/*
 * Code-behind for a compiled XAML content page whose constructor just builds the page from its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancePage : ContentPage
    {
        public AttendancePage()
        {
            InitializeComponent();
        }
    }
}
