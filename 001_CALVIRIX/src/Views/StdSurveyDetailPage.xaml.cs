/*
 * Code-behind of the survey detail page, with compiled XAML; it only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdSurveyDetailPage : ContentPage
    {
        public StdSurveyDetailPage()
        {
            InitializeComponent();
        }
    }
}
