/*
 * Code-behind for a Xamarin.Forms page whose constructor loads the layout declared in its XAML.
 */
#pragma warning disable IDE0060
using CALVIRIX.Helpers;
using CALVIRIX.Services;
using CALVIRIX.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    public partial class EmpMainPage : ContentPage
    {
        public EmpMainPage()
        {
            // This builds the XAML-declared controls, so named elements exist only after it runs.
            InitializeComponent();
        }
    }
}
