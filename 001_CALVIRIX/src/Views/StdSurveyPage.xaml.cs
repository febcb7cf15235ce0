/*
 * Code-behind for the survey start page: constructing it loads its XAML, and OnStart asks the
 * bound StdSurveyPageViewModel's nav to navigate to StdSurveyDetailPage.
 */
using System;
using CALVIRIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdSurveyPage : ContentPage
    {
        public StdSurveyPage()
        {
            InitializeComponent();
        }

        async void OnStart(object sender, EventArgs args)
        {
            var viewModel = BindingContext as StdSurveyPageViewModel;
            await viewModel.nav.NavigateAsync("StdSurveyDetailPage");
        }
    }
}
