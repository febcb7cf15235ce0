/*
 * Shows the details of one club that another screen passed in as JSON text through
 * Settings.ObjectParameter. When the page's appearing command fires, OnPageAppearing deserializes
 * that text into a ClubModel and keeps it in Club. It then copies the club's contact, achievement,
 * activity-type and name fields into separate bindable string properties and uses the club name as
 * the page title. Each setter raises a change notification only when the value differs, so the
 * view refreshes just the fields that changed. The JSON has to be in Settings before the page
 * appears for anything to show.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Student HB CLB Detail page view model.
    /// </summary>
    public class StdHB_CLBDetailPageViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor; the view triggers loading through PageAppearingCommand.
        /// </summary>
        private DelegateCommand _pageAppearingCommand;
        /// <summary>
        /// Last club read from Settings.ObjectParameter, kept after its fields are copied out so
        /// the view can also bind to the whole model.
        /// </summary>
        private ClubModel _objClub;
        /// <summary>
        /// Backing fields for the bindable copies of the club's fields; they keep their earlier
        /// values whenever OnPageAppearing finds no club to load.
        /// </summary>
        string _CALVIRIX_CHUNHIEM_CLB;
        string _CALVIRIX_PHONE1;
        string _CALVIRIX_EMAIL;
        string _CALVIRIX_FACEBOOK;
        string _CALVIRIX_TENNGUOILH;
        string _CALVIRIX_THANHTICHCLB;
        string _EXTRA_ACTVTY_TYPE;
        string _NameClb;
        #endregion

        public DelegateCommand PageAppearingCommand
        {
            get
            {
                return _pageAppearingCommand;
            }
            private set
            {
                // Same instance, or both null, raises no notification.
                if (object.Equals(_pageAppearingCommand, value))
                    return;

                _pageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }

        public StdHB_CLBDetailPageViewModel(INavigationService navigationService)
          : base(navigationService)
        {
            // The command runs OnPageAppearing every time it executes, so coming back to the page
            // reloads whatever JSON is stored at that moment.
            PageAppearingCommand = new DelegateCommand(() => OnPageAppearing());
        }

        /// <summary>
        /// Gets or sets the object club.
        /// </summary>
        /// <value>The object club.</value>
        public ClubModel Club
        {
            get
            {
                return _objClub;
            }
            set
            {
                // object.Equals falls back to ClubModel's own Equals, which is reference equality
                // unless that type overrides it, so a freshly deserialized club normally counts as
                // a change.
                if (object.Equals(_objClub, value))
                    return;

                _objClub = value;
                OnPropertyChanged(nameof(Club));
            }
        }

        /// <summary>
        /// Gets or sets the hs u_ chunhie m_ CLB.
        /// </summary>
        /// <value>The hs u_ chunhie m_ CLB.</value>
        public string CALVIRIX_CHUNHIEM_CLB
        {
            get
            {
                return _CALVIRIX_CHUNHIEM_CLB;
            }
            set
            {
                // string.Equals compares ordinally, so a change in letter case counts as a new
                // value, while null against null is equal and raises nothing.
                if (string.Equals(_CALVIRIX_CHUNHIEM_CLB, value))
                    return;

                _CALVIRIX_CHUNHIEM_CLB = value;
                OnPropertyChanged(nameof(CALVIRIX_CHUNHIEM_CLB));
            }
        }

        /// <summary>
        /// Gets or sets the calvirix phone1.
        /// </summary>
        /// <value>The calvirix phone1.</value>
        public string CALVIRIX_PHONE1
        {
            get
            {
                return _CALVIRIX_PHONE1;
            }
            set
            {
                if (string.Equals(_CALVIRIX_PHONE1, value))
                    return;

                _CALVIRIX_PHONE1 = value;
                OnPropertyChanged(nameof(CALVIRIX_PHONE1));
            }
        }

        /// <summary>
        /// Gets or sets the calvirix email.
        /// </summary>
        /// <value>The calvirix email.</value>
        public string CALVIRIX_EMAIL
        {
            get
            {
                return _CALVIRIX_EMAIL;
            }
            set
            {
                if (string.Equals(_CALVIRIX_EMAIL, value))
                    return;

                _CALVIRIX_EMAIL = value;
                OnPropertyChanged(nameof(CALVIRIX_EMAIL));
            }
        }

        /// <summary>
        /// Gets or sets the calvirix facebook.
        /// </summary>
        /// <value>The calvirix facebook.</value>
        public string CALVIRIX_FACEBOOK
        {
            get
            {
                return _CALVIRIX_FACEBOOK;
            }
            set
            {
                if (string.Equals(_CALVIRIX_FACEBOOK, value))
                    return;

                _CALVIRIX_FACEBOOK = value;
                OnPropertyChanged(nameof(CALVIRIX_FACEBOOK));
            }
        }

        /// <summary>
        /// Gets or sets the hs u_ tennguoilh.
        /// </summary>
        /// <value>The hs u_ tennguoilh.</value>
        public string CALVIRIX_TENNGUOILH
        {
            get
            {
                return _CALVIRIX_TENNGUOILH;
            }
            set
            {
                if (string.Equals(_CALVIRIX_TENNGUOILH, value))
                    return;

                _CALVIRIX_TENNGUOILH = value;
                OnPropertyChanged(nameof(CALVIRIX_TENNGUOILH));
            }
        }

        /// <summary>
        /// Gets or sets the calvirix thanhtichclb.
        /// </summary>
        /// <value>The calvirix thanhtichclb.</value>
        public string CALVIRIX_THANHTICHCLB
        {
            get
            {
                return _CALVIRIX_THANHTICHCLB;
            }
            set
            {
                if (string.Equals(_CALVIRIX_THANHTICHCLB, value))
                    return;

                _CALVIRIX_THANHTICHCLB = value;
                OnPropertyChanged(nameof(CALVIRIX_THANHTICHCLB));
            }
        }

        /// <summary>
        /// Gets or sets the extr a_ actvt y_ type.
        /// </summary>
        /// <value>The extr a_ actvt y_ type.</value>
        public string EXTRA_ACTVTY_TYPE
        {
            get
            {
                return _EXTRA_ACTVTY_TYPE;
            }
            set
            {
                if (string.Equals(_EXTRA_ACTVTY_TYPE, value))
                    return;

                _EXTRA_ACTVTY_TYPE = value;
                OnPropertyChanged(nameof(EXTRA_ACTVTY_TYPE));
            }
        }


        /// <summary>
        /// Gets or sets the name clb.
        /// </summary>
        /// <value>The name clb.</value>
        public string NameClb
        {
            get
            {
                return _NameClb;
            }
            set
            {
                if (string.Equals(_NameClb, value))
                    return;

                _NameClb = value;
                OnPropertyChanged(nameof(NameClb));
            }
        }

        /// <summary>
        /// Runs on every page appearance. Null or empty parameter text leaves every property
        /// unchanged. For example, text such as {"DESCR":"Chess"} yields a Club whose DESCR is
        /// Chess, so NameClb and Title both become Chess and the other fields become null.
        /// </summary>
        private void OnPageAppearing()
        {
            if (!string.IsNullOrEmpty(Settings.ObjectParameter)) {
                Club = JsonConvert.DeserializeObject<ClubModel>(Settings.ObjectParameter);
                // Deserializing the JSON literal null gives a null Club; the copied fields and
                // Title then keep their earlier values.
                if (Club != null) {
                    CALVIRIX_CHUNHIEM_CLB = Club.CALVIRIX_CHUNHIEM_CLB;
                    CALVIRIX_PHONE1 = Club.CALVIRIX_PHONE1;
                    CALVIRIX_EMAIL = Club.CALVIRIX_EMAIL;
                    CALVIRIX_FACEBOOK = Club.CALVIRIX_FACEBOOK;
                    CALVIRIX_TENNGUOILH = Club.CALVIRIX_TENNGUOILH;
                    CALVIRIX_THANHTICHCLB = Club.CALVIRIX_THANHTICHCLB;
                    NameClb = Club.DESCR;
                    EXTRA_ACTVTY_TYPE = Club.EXTRA_ACTVTY_TYPE;
                    // Assigned after NameClb so the title shows the name just copied from DESCR.
                    Title = NameClb;
                }
            }
        }
    }
}
