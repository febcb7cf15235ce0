/*
 * Serves as the shared base for Prism page view models. The constructors take the navigation
 * service and, optionally, the dialog service, and both are kept in privately set properties.
 * Bindable state (message text and colour, developer message, title, busy flag, profile) raises
 * change notifications only when a value actually changes. The helpers below use that state to
 * show coloured messages, navigate back and show dialogs, and the navigation lifecycle hooks are
 * empty virtual methods for derived classes to fill in.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class BaseViewModel : BindableBase, INavigationAware, INavigatedAware, IDestructible
    {
        MyProfile myProfile;
        public MyProfile MyProfile
        {
            get { return myProfile; }
            set
            {
                if (Equals(myProfile, value))
                    return;
                myProfile = value;
                OnPropertyChanged(nameof(MyProfile));
            }
        }

        /// <summary>
        /// Each read builds a new object: an empty MyProfile when Settings.Profile is null or
        /// empty, otherwise one deserialized from that JSON. Edits to the returned object are not
        /// saved back, and this is separate from the MyProfile property above.
        /// </summary>
        public MyProfile Profile
        {
            get 
            {
                MyProfile profile = new MyProfile();
                if (!string.IsNullOrEmpty(Settings.Profile))
                    profile = JsonConvert.DeserializeObject<MyProfile>(Settings.Profile);

                return profile;
            }
        }

        /// <summary>
        /// Applied only in the constructors; MessageSuccess and MessageError replace it, and
        /// nothing here restores it afterwards.
        /// </summary>
        readonly string messageColorDefault = "#1c76d2";
        public BaseViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
            MessageColor = messageColorDefault;
        }

        public BaseViewModel(INavigationService navigationService, IPageDialogService dialog)
        {
            NavigationService = navigationService;
            Dialog = dialog;
            MessageColor = messageColorDefault;
        }

        /// <summary>
        /// HexColor Return a Hex string e.x. "#FF0080FF"
        /// </summary>
        /// <returns>The hexadecimal color.</returns>
        /// <param name="colorName">Color name.</param>
        public string HexColor(string colorName)
        {
            object colorValue;
            // The result of TryGetValue is ignored. If the key is missing, colorValue stays null
            // and the unboxing cast below throws, and a resource that is not a Color fails the
            // cast as well.
            Xamarin.Forms.Application.Current.Resources.TryGetValue(colorName, out colorValue);

            var color = (Color)colorValue;
            return color.ToHex();
        }
        public void MessageSuccess(string message)
        {
            // The colour is set before the text, so anything reacting to the Message change
            // already sees the new colour.
            MessageColor = "Green";
            Message = message;
        }

        public void MessageError(string message)
        {
            MessageColor = "Red";
            Message = message;
        }

        protected INavigationService NavigationService
        {
            get { return navigationService; }
            private set
            {
                if (Equals(navigationService, value))
                    return;
                navigationService = value;
                OnPropertyChanged(nameof(NavigationService));
            }
        }

        protected IPageDialogService Dialog
        {
            get { return dialog; }
            private set
            {
                if (Equals(dialog, value))
                    return;
                dialog = value;
                OnPropertyChanged(nameof(Dialog));
            }
        }

        /// <summary>
        /// These fields are written only through the private setters, which means only by the
        /// constructors.
        /// </summary>
        INavigationService navigationService;
        IPageDialogService dialog;

        string message;
        public string Message
        {
            get { return message; }
            set
            {
                // An ordinal comparison means that assigning an identical string raises no
                // notification.
                if (string.Equals(message, value, System.StringComparison.Ordinal))
                    return;
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        string devMessage;
        public string DevMessage
        {
            get { return devMessage; }
            set
            {
                if (string.Equals(devMessage, value, System.StringComparison.Ordinal))
                    return;
                devMessage = value;
                // DevMessageVisible is computed from DevMessage and has no setter of its own, so
                // its change is raised here.
                OnPropertyChanged(nameof(DevMessageVisible));
                OnPropertyChanged(nameof(DevMessage));
            }
        }

        public bool DevMessageVisible
        {
            get
            {
                return !string.IsNullOrEmpty(DevMessage);
            }
        }

        string messageColor;
        public string MessageColor
        {
            get { return messageColor; }
            set
            {
                if (string.Equals(messageColor, value, System.StringComparison.Ordinal))
                    return;
                messageColor = value;
                OnPropertyChanged(nameof(MessageColor));
            }
        }

        string title;
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;
                // The early return above means SetProperty always receives a changed value. Its
                // callback raises IsNotBusy, and the next line raises it again, so listeners get
                // that notification twice for each change.
                SetProperty(ref _isBusy, value, () => { RaisePropertyChanged(nameof(IsNotBusy)); });
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }
        /// <summary>
        /// Read-only inverse of IsBusy, for bindings that need the opposite flag.
        /// </summary>
        public bool IsNotBusy => !IsBusy;

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Navigating to the relative URI "../" pops one page. Because this is async void, callers
        /// cannot await it or catch its exceptions; the same holds for GoBackAsync.
        /// </summary>
        public async virtual void GoBack()
        {
            await NavigationService.NavigateAsync("../");
        }

        public async virtual void GoBackAsync()
        {
            await NavigationService.GoBackAsync();
        }

        public virtual void Destroy()
        {
        }

        public async Task<bool> Confirm(string message)
        {           
            // Only the single-argument constructor leaves Dialog unset, so Confirm then answers
            // false, and Alert returns, without showing anything.
            if (Dialog == null)
                return false;
            // Returns true when the Accept button is pressed and false for Cancel.
            return await Dialog.DisplayAlertAsync(AppResources.Confirmation, message, AppResources.Accept, AppResources.Cancel);
        }

        public async Task Alert(string message)
        {
            if (Dialog == null)
                return;
            // Shows a single button labelled with the Cancel text and completes when it is
            // dismissed.
            await Dialog.DisplayAlertAsync(AppResources.Alert, message, AppResources.Cancel);
        }
        /// <summary>
        /// Same as the overload above, but the caller supplies the title instead of
        /// AppResources.Alert.
        /// </summary>
        public async Task Alert(string title, string message)
        {
            if (Dialog == null)
                return;
            await Dialog.DisplayAlertAsync(title, message, AppResources.Cancel);
        }
    }
}
