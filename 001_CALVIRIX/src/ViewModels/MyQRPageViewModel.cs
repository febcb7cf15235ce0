/*
 * Shows the signed-in user's QR code and name, taken from stored settings, and opens the QR
 * scanning page after a confirmation dialog. Init runs once in the constructor. Values changed in
 * Settings later do not reach this page until a new view model is built.
 */
using System;
using System.Windows.Input;
using CALVIRIX.Helpers;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class MyQRPageViewModel : BaseViewModel
    {
        // property backing variables
        private string _myQRcode;
        private string _empName;

        public string MyQRcode
        {
            get => _myQRcode;
            set
            {
                if (string.Equals(_myQRcode, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _myQRcode = value;
                OnPropertyChanged();
            }
        }

        public string EmpName
        {
            get => _empName;
            set
            {
                if (string.Equals(_empName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _empName = value;
                OnPropertyChanged();
            }
        }
        public MyQRPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Init();
        }

        private void Init()
        {
            try
            {
                // Both start empty so the view does not bind null, and a missing setting keeps the
                // empty string.
                MyQRcode = "";
                EmpName = "";
                if (!string.IsNullOrEmpty(Settings.Profile))
                {
                    MyQRcode = Settings.Profile;
                }
                if (!string.IsNullOrEmpty(Settings.Name))
                {
                    EmpName = Settings.Name;
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("MyQRPageViewModel", "Init::Err - " + ex.Message);
            }
        }
        /// <summary>
        /// The expression body builds a new Command on every read of the property, so each binding
        /// gets its own instance.
        /// </summary>
        public ICommand ScanQRCommand =>
            new Command(async () =>
            {
                // Navigation happens only when the user picks Accept; Cancel leaves the page as it
                // is.
                if (await Dialog.DisplayAlertAsync(AppResources.Confirmation, AppResources.Confirm_Message + AppResources.ScanQRCode + "?", AppResources.Accept, AppResources.Cancel))
                {
                    await NavigationService.NavigateAsync(nameof(Views.ScanQRGiftPage));
                }
            });
    }
}
