/*
 * Backs the contact screen: the constructor only sets the localized title, and contacts appear
 * once a caller awaits LoadContact, which fetches them from the HsService instance and assigns a
 * fresh collection to ItemsSource so the bound list is notified.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public  class ContactUsPageViewModel : BaseViewModel
    {
        ObservableCollection<Contact> itemsSource;
        public ObservableCollection<Contact> ItemsSource
        {
            get => itemsSource;
            set
            {
                if (object.Equals(ItemsSource, value))
                    return;

                itemsSource = value;
                OnPropertyChanged();
            }
        }
        public ContactUsPageViewModel(INavigationService navigationService) : base (navigationService)
        {
            Title = AppResources.ContactUs;
        }
        
        public async Task LoadContact()
        {
            var response = await HsService.Instance.GetContact();
            // On a null response ItemsSource keeps its previous value, which is null if nothing
            // was loaded before.
            if (response != null)
                ItemsSource = new ObservableCollection<Contact>(response);
            
        }
    }
}
