/*
 * Sets the page title from the StdHB_VanBan resource and exposes a page appearing command whose
 * handler is empty, so running the command changes no state.
 */
using Prism.Commands;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdHB_VanBanPageViewModel : BaseViewModel
    {
        #region ===== Property =====
        private DelegateCommand _PageAppearingCommand;
        #endregion

        #region ===== Constructor =====
        public StdHB_VanBanPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = CALVIRIX.Helpers.AppResources.StdHB_VanBan;
            PageAppearingCommand = new DelegateCommand(() =>
            {
                OnPageAppearing();
            });
        }
        #endregion

        #region ===== Command =====
        public DelegateCommand PageAppearingCommand
        {
            get => _PageAppearingCommand;
            private set
            {
                // Reference comparison. Only the constructor assigns this, so the notification
                // fires once.
                if (Equals(_PageAppearingCommand, value))
                    return;
                _PageAppearingCommand = value;
                RaisePropertyChanged(nameof(PageAppearingCommand));
            }
        }
        #endregion

        #region ===== Function =====
        /// <summary>
        /// Empty body; PageAppearingCommand already routes here, so anything added runs each time
        /// the page appears.
        /// </summary>
        private void OnPageAppearing() { }

        #endregion
    }
}
