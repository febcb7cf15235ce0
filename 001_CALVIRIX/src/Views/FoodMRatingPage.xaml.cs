/*
 * Code-behind for a XAML page; its constructor only builds the elements declared in the markup.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CALVIRIX.ViewModels;
using CALVIRIX.Models;
using CALVIRIX.Helpers;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodMRatingPage : ContentPage
    {
        public FoodMRatingPage()
        {
            // Must run before any code uses the XAML-named elements, which stay null until it
            // does.
            InitializeComponent();
        }
    }
}
