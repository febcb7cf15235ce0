/*
 * Xamarin.Forms page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdHB_CSVCPage : ContentPage
    {
        public StdHB_CSVCPage()
        {
            // Named XAML controls stay null until this runs.
            InitializeComponent();
        }
    }
}
