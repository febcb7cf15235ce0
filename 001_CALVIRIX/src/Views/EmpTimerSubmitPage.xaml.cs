/*
 * Code-behind for a Xamarin.Forms page; its constructor only loads the XAML-declared layout.
 */
using Prism.Navigation;
using CALVIRIX.ViewModels;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class EmpTimerSubmitPage : ContentPage
    {
        public EmpTimerSubmitPage()
        {
            InitializeComponent();
        }
    }
}
