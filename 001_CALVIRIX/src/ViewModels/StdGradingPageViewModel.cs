/*
 * Prism view model for the grade page; its constructor hands navigation to the base class and sets
 * the title from app resources.
 */
using System.Net.Http;
using CALVIRIX.Models;
using CALVIRIX.Helpers;
using Newtonsoft.Json;
using Prism.Commands;
using Xamarin.Essentials;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdGradingPageViewModel : BaseViewModel
    {
        public StdGradingPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.Grade;
        }
    }
}
