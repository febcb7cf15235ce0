/*
 * Backs the tuition page. At construction it starts two independent web requests keyed by the
 * stored user name and code. One fills SourceList with tuition-fee rows and sets HoTen; the other
 * fetches popup text, which is shown once as an alert when it is not blank. Selecting a row runs
 * ItemSelectedCommand, which shows that row's note with its #AMT placeholder filled in. LoadData
 * and LoadPopup swallow their exceptions, while ShowPopup logs the ones that reach it.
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
using System.Threading.Tasks;

namespace CALVIRIX.ViewModels
{
    public class StdTuitionPageViewModel : BaseViewModel
    {
        private TuitionFeeV3 _SelectedItem;
        private ObservableCollection<TuitionFeeV3> _SourceList;
        private String _HoTen;
        private DelegateCommand _itemSelectedCommand;
        /// <summary>
        /// Last popup text received. It is kept even when it is blank and no alert is shown.
        /// </summary>
        private String _TextPopup;

        public TuitionFeeV3 SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (Equals(_SelectedItem, value))
                    return;
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        public ObservableCollection<TuitionFeeV3> SourceList
        {
            get => _SourceList;
            set
            {
                if (Equals(SourceList, value))
                    return;
                _SourceList = value;
                RaisePropertyChanged(nameof(SourceList));
            }
        }

        public String HoTen
        {
            get => _HoTen;
            set
            {
                if (String.Equals(_HoTen, value, StringComparison.Ordinal))
                    return;
                _HoTen = value;
                RaisePropertyChanged(nameof(HoTen));
            }
        }

        public DelegateCommand ItemSelectedCommand
        {
            get => _itemSelectedCommand;
            set
            {
                if (Equals(_itemSelectedCommand, value))
                    return;
                _itemSelectedCommand = value;
                RaisePropertyChanged(nameof(ItemSelectedCommand));
            }
        }

        public String UserName => Settings.UserName;
        public String Code => Settings.Code;

        public String TextPopup
        {
            get => _TextPopup;
            set
            {
                if (String.Equals(_TextPopup, value, StringComparison.Ordinal))
                    return;
                _TextPopup = value;
                RaisePropertyChanged(nameof(TextPopup));
            }
        }


        public StdTuitionPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.Tuition_FeeInfo;
            ItemSelectedCommand = new DelegateCommand(async () => await GetNote());
            // The GetAwaiter() results are discarded, so both tasks start and run without being
            // awaited. The constructor returns at once, and the two requests proceed independently
            // of each other.
            LoadData().GetAwaiter();
            ShowPopup().GetAwaiter();
        }

        /// <summary>
        /// Shows the tuition popup only when LoadPopup returns an object whose text is neither
        /// empty nor whitespace; otherwise it stays silent. Exceptions that reach this method, such
        /// as from the dialog, are logged through LogDb.
        /// </summary>
        private async Task ShowPopup()
        {
            
            try
            {
                PopupModel result = await LoadPopup();
                if (result != null)
                {
                    TextPopup = result.Text;
                    if (!String.IsNullOrEmpty(TextPopup) && TextPopup.Trim().Length > 0)
                    {
                        await Dialog.DisplayAlertAsync(AppResources.Notification + " " + AppResources.Tuition, TextPopup, AppResources.Close);
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name + "::ex:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the deserialized popup, or null on a failed status code or any exception.
        /// ShowPopup treats null as nothing to show.
        /// </summary>
        private async Task<PopupModel> LoadPopup()
        {
            try
            {
                HttpClient client = new HttpClient();

                Uri uri = new Uri(String.Format("{0}{1}$$$$$${2}", Path.WS_POPUP_TUITION, UserName, Code));

                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<PopupModel>(content);
                    return data;
                }
            }
            catch (Exception)
            {
            }
            return null;

        }

        /// <summary>
        /// Fills SourceList from the tuition service and takes HoTen from the first row's Emplid. A
        /// failed status leaves both unchanged. An empty JSON array gives an empty list, so reading
        /// the first row throws, and the catch leaves HoTen unchanged.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // The URL is built by concatenation, with the same six-character separator between
                // user name and code that the popup request uses.
                Uri uriData = new Uri(Path.WS_TUIV3 + UserName + "$$$$$$" + Code);

                HttpResponseMessage responseData = await httpClient.GetAsync(uriData);

                if (responseData.IsSuccessStatusCode)
                {
                    var contentData = await responseData.Content.ReadAsStringAsync();


                    SourceList = JsonConvert.DeserializeObject<ObservableCollection<TuitionFeeV3>>(contentData);
                    if (SourceList != null)
                    {
                        HoTen = SourceList[0].Emplid;
                    }
                };

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a dialog only when a row is selected and its GhiChu is non-empty. Every #AMT in
        /// the note is replaced with KetChuyenHoanTra; for example, a note containing #AMT with a
        /// value of 500,000 shows 500,000 in its place.
        /// </summary>
        public async Task GetNote()
        {
            if (SelectedItem != null)
                if (!String.IsNullOrEmpty(SelectedItem.GhiChu))
                    await Dialog.DisplayAlertAsync("Thông báo", SelectedItem.GhiChu.Replace("#AMT", SelectedItem.KetChuyenHoanTra), "Close");
        }
    }
}
