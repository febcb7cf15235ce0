// Stand-in for Prism.Forms: Prism.Services.IPageDialogService, shown through the application's main page.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Only the alert overloads are offered; Prism's IPageDialogService also shows action sheets.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        private static Page MainPage => Application.Current.MainPage;

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return MainPage.DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return MainPage.DisplayAlert(title, message, acceptButton, cancelButton);
        }
    }
}
