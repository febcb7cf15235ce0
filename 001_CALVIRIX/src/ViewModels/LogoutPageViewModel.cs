/*
 * Shows a logout confirmation as soon as the view model is built. On confirmation it clears the
 * stored Code, Role, DevMode and role data and drops the push subscriptions. In either case it
 * then navigates to the login page. Settings.UserName and Profile are left in place, so the login
 * page fills in the name. Because Role and Code are cleared, CheckLogin does not navigate back
 * into the app.
 */
using Plugin.FirebasePushNotification;
using CALVIRIX.Helpers;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace CALVIRIX.ViewModels
{
    public class LogoutPageViewModel : BaseViewModel
    {
        public LogoutPageViewModel(INavigationService navigationService, IPageDialogService dialog)
                    : base(navigationService, dialog)
        {
            Title = AppResources.Logout;
            // Logout is not awaited, so the constructor returns while the confirmation dialog is
            // still open.
            Logout().GetAwaiter(); ;
        }

        private async Task Logout()
        {
            string message = AppResources.Logout_Confirm;
            if (await Confirm(message) == true)
            {
                Settings.Code = string.Empty;
                Settings.Role = string.Empty;
                UnsubscribeAll();
                Settings.DevMode = string.Empty;
                Settings.EmpRoleModel = string.Empty;
            }
            await NavigationService.NavigateAsync("/MenuPage/NavigationPage/LoginPage");
        }

        /// <summary>
        /// Clears all subscriptions, then unsubscribes each recorded topic. The empty piece after
        /// the trailing comma is skipped, so "all,jdoe," yields "all" and "jdoe". Errors are
        /// ignored, and FirebaseTopics is left for the next login to overwrite.
        /// </summary>
        private void UnsubscribeAll()
        {
            try
            {
                CrossFirebasePushNotification.Current.UnsubscribeAll();
                if (!string.IsNullOrEmpty(Settings.FirebaseTopics))
                {
                    foreach (var item in Settings.FirebaseTopics.Split(','))
                    {
                        if(!string.IsNullOrEmpty(item) && item.Length > 0)
                        {
                            CrossFirebasePushNotification.Current.Unsubscribe(item);
                        }    
                    }
                }
                
            }
            catch (Exception ex)
            {

            }
        }
    }
}
