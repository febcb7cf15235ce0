/*
 * A compiled XAML view that binds its content to itself and reports busy while that content shows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcTemplate : ContentView
    {
        public AcTemplate()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates Content.
            Content.BindingContext = this;
        }

        public bool IsBusy => Content.IsVisible;
    }
}
