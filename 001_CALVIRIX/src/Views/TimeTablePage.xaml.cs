/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML.
 */
using CALVIRIX.Controls;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class TimeTablePage : ContentPage
    {
        public TimeTablePage()
        {
            // Builds the controls declared in XAML; members are unset before this runs.
            InitializeComponent();
        }
    }
}
