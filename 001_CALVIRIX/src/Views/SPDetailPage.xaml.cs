/*
 * Xamarin.Forms page whose constructor loads its XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    public partial class SPDetailPage : ContentPage
    {
        public SPDetailPage()
        {
            InitializeComponent();
        }
    }
}
