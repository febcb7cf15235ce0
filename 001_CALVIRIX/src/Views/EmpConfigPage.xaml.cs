using CALVIRIX.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlFilePath("Views\\EmpConfigPage.xaml")]
    public partial class EmpConfigPage : ContentPage
    {
        public EmpConfigPage()
        {
            // Builds the XAML layout, where Prism attaches the page's view model.
            InitializeComponent();
        }
    }
}
