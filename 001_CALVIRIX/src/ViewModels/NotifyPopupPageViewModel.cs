/*
 * Shows a popup notification built from a server template whose text fields contain placeholders
 * filled with the user's data. Navigation must pass a NotifyPara under the key model, or the page
 * goes back. LoadTemplate fetches the template by id and waits for the honorific request started
 * in the constructor. BindingValue then runs each field through MergeValue, which fills
 * placeholders from the stored employee JSON, the parameter's dynamic value, the user name and the
 * honorific. The template's Note picks a Lottie animation, and FitFrameToScreen sets the frame
 * height from the screen's pixel size.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class NotifyPopupPageViewModel : BaseViewModel
    {
        private NotifyTemplate _template;
        public NotifyTemplate Template
        {
            get => _template;
            set
            {
                if (Equals(_template, value))
                {
                    return;
                }
                _template = value;
                OnPropertyChanged();
            }
        }
        private NotifyPara _notifyPara;
        public NotifyPara NotifyPara
        {
            get => _notifyPara;
            set
            {
                if (Equals(_notifyPara, value))
                {
                    return;
                }
                _notifyPara = value;
                OnPropertyChanged();
            }
        }
        public string UserName => Settings.UserName;
        /// <summary>
        /// Awaiting this task cannot throw, because GetPreName catches its own exceptions. A failed
        /// request just leaves PreName null.
        /// </summary>
        private readonly Task preNameTask;
        private string _preName;
        public string PreName
        {
            get => _preName;
            set
            {
                if (string.Equals(_preName, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _preName = value;
                OnPropertyChanged();
            }
        }
        public string Code => Settings.Code;
        private string _nTitle;
        public string NTitle
        {
            get => _nTitle;
            set
            {
                if (string.Equals(_nTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nTitle = value;
                OnPropertyChanged();
            }
        }
        private string _nSubTitle;
        public string NSubTitle
        {
            get => _nSubTitle;
            set
            {
                if (string.Equals(_nSubTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nSubTitle = value;
                OnPropertyChanged();
            }
        }
        private string _nContent;
        public string NContent
        {
            get => _nContent;
            set
            {
                if (string.Equals(_nContent, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nContent = value;
                OnPropertyChanged();
            }
        }
        private string _nDynamic;
        public string NDynamic
        {
            get => _nDynamic;
            set
            {
                if (string.Equals(_nDynamic, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nDynamic = value;
                OnPropertyChanged();
            }
        }
        private string _nSubContent;
        public string NSubContent
        {
            get => _nSubContent;
            set
            {
                if (string.Equals(_nSubContent, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nSubContent = value;
                OnPropertyChanged();
            }
        }
        private string _nBottom;
        public string NBottom
        {
            get => _nBottom;
            set
            {
                if (string.Equals(_nBottom, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nBottom = value;
                OnPropertyChanged();
            }
        }
        private string _nSubBottom;
        public string NSubBottom
        {
            get => _nSubBottom;
            set
            {
                if (string.Equals(_nSubBottom, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _nSubBottom = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt on each LoadTemplate call with only the user name set, then passed to
        /// GetTemplate.
        /// </summary>
        private UserHash _userHash;
        public UserHash UserHash
        {
            get => _userHash;
            set
            {
                if (Equals(_userHash, value))
                {
                    return;
                }
                _userHash = value;
                OnPropertyChanged();
            }
        }
        private string _lottieFile;
        public string LottieFile
        {
            get => _lottieFile;
            set
            {
                if (string.Equals(_lottieFile, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _lottieFile = value;
                OnPropertyChanged();
            }
        }
        private bool _visibleLottie;
        public bool VisibleLottie
        {
            get => _visibleLottie;
            set
            {
                if (_visibleLottie == value)
                {
                    return;
                }
                _visibleLottie = value;
                OnPropertyChanged();
            }
        }

        private int _frameHeight;
        public int FrameHeight
        {
            get => _frameHeight;
            set
            {
                if (_frameHeight == value)
                {
                    return;
                }
                _frameHeight = value;
                OnPropertyChanged();
            }
        }
        public NotifyPopupPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            // Not awaited here; LoadTemplate awaits it before the template binds, so {PRENAME}
            // gets the honorific once it has arrived.
            preNameTask = GetPreName();
            // Every branch of FitFrameToScreen overwrites this, so 450 never remains.
            FrameHeight = 450;
            // Runs before any template binds, so VisibleLottie is still false here and large
            // screens also get 700; 400 applies only if FitFrameToScreen runs again after an animation
            // is shown.
            FitFrameToScreen();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // GetValue gives null when the key is missing, and that case is handled the same
                // as an empty parameter.
                NotifyPara = parameters.GetValue<NotifyPara>("model");
                if (NotifyPara == null)
                {
                    // The GoBackAsync task is not awaited, so OnNavigatedTo returns before the
                    // page closes.
                    GoBackAsync();
                }
                else
                {
                    // Loading runs without being awaited. Its own try/catch logs failures, and the
                    // fields stay empty until the template arrives.
                    LoadTemplate(NotifyPara.IdTemplate).GetAwaiter();
                }
                
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("NotifyPopupPageViewModel", "OnNavigatedTo::" + ex.Message);
            }

        }
        public void FitFrameToScreen()
        {
            // Sizes are in physical pixels, so density does not affect the branch chosen. Example:
            // 1080 by 1920 fails the second test on height and, with no animation showing, gets
            // 700.
            var size = Device.Info.PixelScreenSize;
            if (size.Width <= 750 && size.Height <= 1334)
            {
                FrameHeight = 700;
            }
            else if (size.Width <= 1080 && size.Height <= 1794)
            {
                FrameHeight = 700;
            }
            else
            {
                // Only screens wider than 750 or taller than 1334, and also wider than 1080 or
                // taller than 1794, reach this branch. Only they can get the shorter 400 frame.
                if (VisibleLottie)
                {
                    FrameHeight = 400;
                }
                else
                {
                    FrameHeight = 700;
                }
            }
        }
        /// <summary>
        /// A null template changes nothing and leaves earlier field values in place.
        /// </summary>
        public void BindingValue(NotifyTemplate model)
        {
            if (model != null)
            {
                NTitle = MergeValue(model.Title);
                NSubTitle = MergeValue(model.SubTitle);
                NDynamic = MergeValue(model.Dynamic);
                NSubContent = MergeValue(model.SubContent);
                NContent = MergeValue(model.Content);
                NBottom = MergeValue(model.Bottom);
                NSubBottom = MergeValue(model.SubBottom);
                // Note names the animation: a Note of promo gives promo.json and shows it. An
                // empty Note hides the animation and points LottieFile at chucmung.json.
                if (!string.IsNullOrEmpty(model.Note))
                {
                    VisibleLottie = true;
                    LottieFile = $"{model.Note}.json";
                }
                else
                {
                    VisibleLottie = false;
                    LottieFile = "chucmung.json";
                }
            }
        }
        public string MergeValue(string input)
        {
            // Placeholders are replaced only when employee data is stored; otherwise the text
            // comes back with them unchanged. The JSON is parsed again on every call, seven times
            // per template.
            if (!string.IsNullOrEmpty(Settings.EmpRoleModel) && !string.IsNullOrEmpty(input))
            {
                var emp = JsonConvert.DeserializeObject<EmpRoleModel>(Settings.EmpRoleModel);
                // Example: with emp.Name X and PreName Thầy, the text {PRENAME} {NAME} becomes
                // Thầy X.
                input = input.Replace("{NAME}", emp.Name);
                // String.Replace with a null value removes the placeholder; with no honorific
                // known, "{PRENAME} {NAME}" and name "A" become " A".
                input = input.Replace("{DYNAMIC}", NotifyPara.Dynamic);
                // {OPRID} takes the stored user name, while {EMPID} takes the id from the employee
                // JSON, so the two can differ.
                input = input.Replace("{OPRID}", UserName);
                input = input.Replace("{EMPID}", emp.EmpId);
                input = input.Replace("{PRENAME}", PreName);
            }
            return input;

        }
        private async Task GetPreName()
        {
            try
            {
                // The endpoint's {oprid} is replaced with the user name, and the returned text is
                // compared with F and M below.
                var gender = await HsService.Instance.GetData(Path.PreName.Replace("{oprid}", UserName));
                if (!string.IsNullOrEmpty(gender))
                {
                    // Only an exact F or M sets PreName. Lowercase or other values leave it unset.
                    if (gender == "F")
                    {
                        PreName = "Cô";
                    }
                    else if (gender == "M")
                    {
                        PreName = "Thầy";
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("NotifyPopupPageViewModel", $"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
        }

        private async Task LoadTemplate(string id)
        {
            try
            {
                UserHash = new UserHash { UserName = UserName };
                // Load Template
                var template = await HsService.Instance.GetTemplate(UserHash, id);
                // A null template leaves the popup fields empty and nothing is logged.
                if (template != null)
                {
                    LogDb.Instance.Information("NotifyPopupPageViewModel", "IdTemplate: " + NotifyPara.IdTemplate + "::Dynamic: " + NotifyPara.Dynamic);
                    // Awaited only after the template has arrived, so the template and honorific
                    // requests run at the same time.
                    await preNameTask;
                    BindingValue(template);
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("NotifyPopupPageViewModel", $"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
        }

        /// <summary>
        /// A new Command is built on every read of the property.
        /// </summary>
        public ICommand CloseCommand =>
            new Command(async () =>
            {
                // Go back to previous page
                await NavigationService.GoBackAsync();
            });
    }
}
