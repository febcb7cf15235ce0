/*
 * Sets the QR scan page's localized title and adds no other behaviour.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    public class ScanQrCodePageViewModel : BaseViewModel
    {
        public ScanQrCodePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.QRCodeScan;            
        }                            
    }
}
