/*
 * Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using CALVIRIX.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    public partial class EmpConfigPage : ContentPage
    {
        public EmpConfigPage()
        {
            // Must run before any named XAML elements are accessed.
            InitializeComponent();
        }
    }
}
