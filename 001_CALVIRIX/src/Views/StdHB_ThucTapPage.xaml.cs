/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdHB_ThucTapPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the paired XAML file.
        /// </summary>
        public
        StdHB_ThucTapPage() => InitializeComponent();
    }
}
