/*
 * Code-behind for a XAML content page; the constructor loads the compiled markup and adds no other
 * behavior.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdHandbookPage : ContentPage
    {
        public StdHandbookPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
