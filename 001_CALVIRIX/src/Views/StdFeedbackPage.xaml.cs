/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
     [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdFeedbackPage : ContentPage
    {
        public StdFeedbackPage()
        {
            // Builds the XAML-defined controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
