/*
 * Xamarin.Forms page whose code-behind only builds its compiled XAML layout.
 */
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoodMRegisterPage : ContentPage
    {
        public FoodMRegisterPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
