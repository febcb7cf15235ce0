/*
 * Sets only the localized QR scan title; it holds no state or commands of its own.
 */
using CALVIRIX.Helpers;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class ScanQRGiftPageViewModel : BaseViewModel
    {
        public ScanQRGiftPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.QRCodeScan;
        }
    }
}
