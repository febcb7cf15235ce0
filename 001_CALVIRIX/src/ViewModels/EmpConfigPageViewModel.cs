/*
 * Backs the settings page with one switch, stored in Settings.ShowAllIcon as the string "1" or
 * "0". The constructor loads the stored value into IsToggled, and ToggleCommand writes IsToggled
 * back. The binding must therefore update IsToggled before the command runs.
 */
using Prism.Commands;
using Prism.Navigation;
using CALVIRIX.Helpers;
using Xamarin.Essentials;

namespace CALVIRIX.ViewModels
{
    public class EmpConfigPageViewModel : BaseViewModel
    {
        #region Public Properties

        private bool _isToggled;

        public bool IsToggled
        {
            get => _isToggled;
            set
            {
                if (_isToggled == value) return;
                _isToggled = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand ToggleCommand { get; private set; }

        #endregion

        #region Constructor
        public EmpConfigPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            ToggleCommand = new DelegateCommand(() =>
            {
                ToggleCmd();
            });

            Title = AppResources.Settings;
            // Any stored value other than "1", including null, starts the switch off.
            IsToggled = Helpers.Settings.ShowAllIcon == "1";
        }
        #endregion

        #region Helper

        private void ToggleCmd()
        {
            // Persists the switch state that is already bound into IsToggled.
            Helpers.Settings.ShowAllIcon = IsToggled ? "1" : "0";
        }
       
        #endregion
    }
}
