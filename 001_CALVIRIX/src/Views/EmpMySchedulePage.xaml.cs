/*
 * Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class EmpMySchedulePage : ContentPage
    {
        public EmpMySchedulePage()
        {
            // Loads the XAML-defined controls.
            InitializeComponent();
        }
    }
}
