/*
 * Code-behind of the student home page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdMainPage : ContentPage
    {
        public StdMainPage()
        {
            InitializeComponent();
        }
    }
}
