/*
 * Backs the page where a student files a request. On construction it fetches campuses and request
 * types, and separately a status string, from web services keyed by the stored user name and code.
 * When the view reports a new request type or quantity, the two index-changed commands refresh the
 * placeholder, note, quantity label and fee amount from the selected request type. SaveCommand
 * validates the form, asks for confirmation and posts the request as JSON, then navigates back on
 * success. IsBusy gates SaveCommand through CanSubmit while a submission runs.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Each property setter raises PropertyChanged only when the value really changes. String
    /// properties compare ordinally, so a change of letter case alone still notifies.
    /// </summary>
    public class StdRequestSubmitPageViewModel : BaseViewModel
    {
        private DelegateCommand _requestTypeIndexChangedCommand;
        private DelegateCommand _quantityIndexChangedCommand;
        private ObservableCollection<Campus> _campuses;
        private Campus _selectedCampus;
        private ObservableCollection<YeucauHocVu> _requestTypes;
        private YeucauHocVu _selectedRequestType;
        private String _note;
        private String _detail;
        private String _detailPlaceholder;
        private String _amount;
        /// <summary>
        /// Number of copies requested. It multiplies the unit fee in QuantityIndexChanged and is
        /// sent as QUANTITY.
        /// </summary>
        private Int32 _quantityStep;
        private String _quantity;
        private DelegateCommand _saveCommand;

        public DelegateCommand RequestTypeIndexChangedCommand
        {
            get => _requestTypeIndexChangedCommand;
            private set
            {
                if (Equals(_requestTypeIndexChangedCommand, value))
                    return;
                _requestTypeIndexChangedCommand = value;
                RaisePropertyChanged(nameof(RequestTypeIndexChangedCommand));
            }
        }

        public DelegateCommand QuantityIndexChangedCommand
        {
            get => _quantityIndexChangedCommand;
            private set
            {
                if (Equals(_quantityIndexChangedCommand, value))
                    return;
                _quantityIndexChangedCommand = value;
                RaisePropertyChanged(nameof(QuantityIndexChangedCommand));
            }
        }

        public ObservableCollection<Campus> Campuses
        {
            get => _campuses;
            set
            {
                if (Equals(Campuses, value))
                    return;
                _campuses = value;
                RaisePropertyChanged(nameof(Campuses));
            }
        }

        public Campus SelectedCampus
        {
            get => _selectedCampus;
            set
            {
                if (Equals(_selectedCampus, value))
                    return;
                _selectedCampus = value;
                RaisePropertyChanged(nameof(SelectedCampus));
            }
        }

        public ObservableCollection<YeucauHocVu> RequestTypes
        {
            get => _requestTypes;
            set
            {
                if (Equals(RequestTypes, value))
                    return;
                _requestTypes = value;
                RaisePropertyChanged(nameof(RequestTypes));
            }
        }

        public YeucauHocVu SelectedRequestType
        {
            get => _selectedRequestType;
            set
            {
                if (Equals(_selectedRequestType, value))
                    return;
                _selectedRequestType = value;
                RaisePropertyChanged(nameof(SelectedRequestType));
            }
        }

        public String Note
        {
            get => _note;
            set
            {
                if (String.Equals(_note, value, StringComparison.Ordinal))
                    return;
                _note = value;
                RaisePropertyChanged(nameof(Note));
            }
        }

        public String Detail
        {
            get => _detail;
            set
            {
                if (String.Equals(_detail, value, StringComparison.Ordinal))
                    return;
                _detail = value;
                RaisePropertyChanged(nameof(Detail));
            }
        }

        public String DetailPlaceholder
        {
            get => _detailPlaceholder;
            set
            {
                if (String.Equals(_detailPlaceholder, value, StringComparison.Ordinal))
                    return;
                _detailPlaceholder = value;
                RaisePropertyChanged(nameof(DetailPlaceholder));
            }
        }

        public String Amount
        {
            get => _amount;
            set
            {
                if (String.Equals(_amount, value, StringComparison.Ordinal))
                    return;
                _amount = value;
                RaisePropertyChanged(nameof(Amount));
            }
        }

        public Int32 QuantityStep
        {
            get => _quantityStep;
            set
            {
                if (_quantityStep == value)
                    return;

                _quantityStep = value;
                RaisePropertyChanged(nameof(QuantityStep));
            }
        }

        public String Quantity
        {
            get => _quantity;
            set
            {
                if (String.Equals(_quantity, value, StringComparison.Ordinal))
                    return;
                _quantity = value;
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        /// <summary>
        /// Passed to SaveCommand as its can-execute check. Submit toggles IsBusy and calls
        /// RaiseCanExecuteChanged, so the command is disabled while a submission runs.
        /// </summary>
        public Boolean CanSubmit() => IsNotBusy;
        /// <summary>
        /// Read from Settings on each access. These two values key every web-service call in this
        /// class.
        /// </summary>
        public String UserName => Settings.UserName;
        public String Code => Settings.Code;

        public DelegateCommand SaveCommand
        {
            get => _saveCommand;
            private set
            {
                if (Equals(_saveCommand, value))
                    return;
                _saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        public StdRequestSubmitPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.Request_AddNew;
            // Submit runs inside an async lambda, so the command returns before the submission
            // finishes. The busy flag through CanSubmit is what blocks a second run.
            SaveCommand = new DelegateCommand(async () => await Submit(), CanSubmit);
            RequestTypeIndexChangedCommand = new DelegateCommand(() => RequestTypeIndexChanged());
            QuantityIndexChangedCommand = new DelegateCommand(() => QuantityIndexChanged());
            // Both loads are async void and start here without being awaited. The page appears
            // before any data arrives, and neither load waits for the other, so Unit_Prog may
            // still be unset when the first form refresh runs.
            LoadData();
            LoadStatusData();
        }

        /// <summary>
        /// Fetches a status string into Unit_Prog, which ProcessFormContent splits to build the
        /// YC001 note. A failed status code or any exception leaves Unit_Prog unchanged.
        /// </summary>
        private async void LoadStatusData()
        {
            HttpClient httpClient = new HttpClient();
            // The path is the service base followed by user name and code, joined by the same
            // six-character separator that DoSave uses in its ID.
            Uri uri = new Uri(String.Format("{0}{1}$$$$$${2}", Path.WS_STATUS_HOCVU, UserName, Code));

            try
            {
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The body is parsed as a JSON string, so the server has to return a quoted
                    // JSON string rather than raw text.
                    Unit_Prog = JsonConvert.DeserializeObject<String>(content);
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Written by LoadStatusData and read by ProcessFormContent. It stays null until the status
        /// request succeeds.
        /// </summary>
        public String Unit_Prog;

        /// <summary>
        /// Loads campuses and then request types with two sequential GETs that also carry the
        /// language setting, then calls ProcessUI once. A failed status on either request only
        /// skips that collection. An exception in the first request also skips the second request
        /// and ProcessUI.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                Uri uri = new Uri(String.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_STUDENT_REQ_CAMPUS, UserName, Code, Settings.Lang));
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    Campuses = JsonConvert.DeserializeObject<ObservableCollection<Campus>>(content);
                }

                HttpClient httpClientData = new HttpClient();
                Uri uriData = new Uri(String.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_STUDENT_REQ_TYPE, UserName, Code, Settings.Lang));
                HttpResponseMessage responseData = await httpClientData.GetAsync(uriData);


                if (responseData.IsSuccessStatusCode)
                {
                    var contentData = await responseData.Content.ReadAsStringAsync();
                    RequestTypes = JsonConvert.DeserializeObject<ObservableCollection<YeucauHocVu>>(contentData);
                };

                // Runs once after loading. With no request type selected yet, it clears
                // placeholder and note and sets QuantityStep to 1.
                ProcessUI();
            }
            catch (Exception)
            {
            }
        }

        private void ProcessUI()
        {
            try
            {
                ProcessFormContent();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes DetailPlaceholder and Note from the selected request type, or clears them and
        /// resets QuantityStep to 1 when nothing is selected. Any exception is swallowed, so fields
        /// assigned before it keep their new values. For example, if the split below throws, Note
        /// keeps the NOTES value set just above.
        /// </summary>
        private void ProcessFormContent()
        {
            try
            {
                if (SelectedRequestType != null)
                {
                    DetailPlaceholder = SelectedRequestType.REQ_CONTENT;
                    Note = SelectedRequestType.NOTES;

                    // Unit_Prog is read as at least two "#"-separated parts. For "12#abc", YC001
                    // gets a two-line note built from "12" and "abc". Other types keep their own
                    // NOTES.
                    String[] dataNote = Unit_Prog.Split(new String[] { "#" }, StringSplitOptions.None);

                    if (SelectedRequestType.REQ_CODE == "YC001")
                    {
                        Note = "-Số tín chỉ tích luỹ " + dataNote[0] + System.Environment.NewLine + "-Tình trạng học vụ " + dataNote[1];
                    }
                    else
                    {
                        Note = SelectedRequestType.NOTES;
                    }
                }
                else
                {
                    DetailPlaceholder = string.Empty;
                    Note = string.Empty;
                    QuantityStep = 1;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Bound to the request-type picker. It refreshes the form for the new type, then
        /// recomputes the quantity label and amount, since the fee depends on the type.
        /// </summary>
        private void RequestTypeIndexChanged()
        {
            try
            {
                ProcessFormContent();
                QuantityIndexChanged();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the quantity label and the fee amount from QuantityStep and the selected type's
        /// CALVIRIX_TOTAL_FEES. With no type selected, or a fee of zero, Amount is 0 VND.
        /// </summary>
        private void QuantityIndexChanged()
        {
            try
            {
                Quantity = String.Format("{0} {1}", AppResources.Request_Add_TotalRequestCopy, QuantityStep);

                if (SelectedRequestType != null)
                {
                    if (SelectedRequestType.CALVIRIX_TOTAL_FEES == 0)
                    {
                        Amount = "0 VND";
                    }
                    else
                    {
                        // The total is copies times unit fee, formatted with N0 in the current
                        // culture. For example, QuantityStep 3 and a fee of 50000 give 150,000 VND
                        // under an English culture.
                        Amount = (QuantityStep * SelectedRequestType.CALVIRIX_TOTAL_FEES).ToString("N0") + " VND";
                    }
                }
                else
                {
                    Amount = "0 VND";
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the page busy, validates, then either shows the errors or asks for confirmation
        /// and saves only if confirmed. IsBusy is reset after the try block, so it is cleared even
        /// when validation or saving throws.
        /// </summary>
        async Task Submit()
        {
            IsBusy = true;
            SaveCommand.RaiseCanExecuteChanged();

            try
            {
                Message = Validate();
                // An empty message from Validate is the only sign that the form passed.
                if (Message == "")
                {
                    if (await Confirm(AppResources.Confirm_Message + AppResources.Submit.ToLower() + "?"))
                    {
                        await DoSave();
                    }
                }
                else
                {
                    MessageError(Message);
                }
            }
            catch (Exception)
            {
            }

            IsBusy = false;
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Adds one line for each missing required input: request type, campus and detail text. The
        /// result is empty only when all three are present. As a side effect, a null Note becomes
        /// an empty string before it is serialized.
        /// </summary>
        private String Validate()
        {
            StringBuilder result = new StringBuilder();
            if (SelectedRequestType == null)
                result.AppendLine(AppResources.Request_Error_RequestType);
            if (SelectedCampus == null)
                result.AppendLine(AppResources.Request_Error_Campus);
            if (String.IsNullOrEmpty(Detail))
                result.AppendLine(AppResources.Request_Error_Detail);
            if (String.IsNullOrEmpty(Note))
                Note = "";
            return result.ToString();
        }

        /// <summary>
        /// Posts the request as JSON to the add-new service. Success needs both a success status
        /// code and a body without the failure phrase checked below. Then it shows a notification
        /// and goes back. Every other outcome, including an exception, shows the same add-error
        /// message.
        /// </summary>
        private async Task DoSave()
        {
            try
            {
                // Validate has already required SelectedCampus and SelectedRequestType. REQ_NBR is
                // a fixed value, the ID joins user name and code with the six-character separator,
                // and PRICE2 carries the unit fee, not the multiplied amount.
                var jsonObject = JsonConvert.SerializeObject(new HocVu
                {
                    ID = UserName + "$$$$$$" + Code,
                    REQ_NBR = "0000",
                    CAMPUS = SelectedCampus.CAMPUS,
                    REQ_CODE = SelectedRequestType.REQ_CODE,
                    REQ_CONTENT = Detail,
                    NOTES = Note,
                    QUANTITY = QuantityStep,
                    PRICE2 = SelectedRequestType.CALVIRIX_TOTAL_FEES
                });
                HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                StringContent jsonObjectString = new StringContent(jsonObject, Encoding.UTF8, "application/json");
                var url = Path.WS_STUDENT_REQ_ADDNEW;
                HttpResponseMessage response = await httpClient.PostAsync(url, jsonObjectString);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // A success status alone is not enough: a body containing this phrase is
                    // reported as a failure, and the page stays open.
                    if (content.Contains("không thành công"))
                    {
                        MessageError(AppResources.Request_Add_Error);
                        return;
                    }

                    Message = AppResources.Request_Add_Success;
                    await Alert(AppResources.Notification, Message);
                    GoBack();
                }
                else
                {
                    MessageError(AppResources.Request_Add_Error);
                }
            }
            catch (Exception)
            {
                MessageError(AppResources.Request_Add_Error);
            }
        }
    }

    /// <summary>
    /// Holds nothing but the navigation service, exposed through the public _nav field.
    /// </summary>
    class StdSendCommentReflectionPageViewModel : BaseViewModel
    {
        public INavigationService _nav;
        public StdSendCommentReflectionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _nav = navigationService;
        }

    }
}
