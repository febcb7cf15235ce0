/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using CALVIRIX.Helpers;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdPhotocopyPage : ContentPage
    {
        public StdPhotocopyPage()
        {
            // Controls named in the XAML exist only after this call returns.
            InitializeComponent();
        }
    }
}
