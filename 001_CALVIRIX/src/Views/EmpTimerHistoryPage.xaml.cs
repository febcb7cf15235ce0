/*
 * Page code-behind that only loads its build-time compiled XAML layout.
 */
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpTimerHistoryPage : ContentPage
    {
        public EmpTimerHistoryPage()
        {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
