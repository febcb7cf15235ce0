/*
 * Code-behind of the lunch page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class FoodPage : ContentPage
    {
        public FoodPage()
        {
            InitializeComponent();
        }
    }
}
