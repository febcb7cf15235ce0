/*
 * Code-behind of the contacts page; its view model, set as the binding context, does the loading.
 */
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The contacts load each time the page appears.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The binding context must be a ContactUsPageViewModel, or this cast throws.
            await ((ContactUsPageViewModel)BindingContext).LoadContact();
        }
    }
}
