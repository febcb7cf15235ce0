/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpAddAbsReqPage : ContentPage
    {
        public EmpAddAbsReqPage()
        {
            // Builds the controls declared in the XAML markup.
            InitializeComponent();
        }
    }
}
