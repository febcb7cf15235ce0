/*
 * Fetches the information and policy documents for the signed-in user each time the page appears,
 * and opens a chosen document's link. LoadData sends one key built from the user name, the code
 * and a user type derived from the role. It keeps the result both as a plain list for lookups and
 * as a bound collection, and ignores any failure. LinkCommand finds the item by journal id in that
 * list, warns when the file is not a PDF, then opens the link anyway.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Refit;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class PageLetPageViewModel : BaseViewModel
    {
        // proeprties
        private ObservableCollection<ThongbaoModel> _thongBaoItems;
        private List<ThongbaoModel> _tbList;
        private ThongbaoModel _selectedThongBaoItem;
        private DelegateCommand _pageAppearingCommand;
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        public PageLetPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.Info_Policy;
            PageAppearingCommand = new DelegateCommand(() => OnPageAppearing());
        }

        public ObservableCollection<ThongbaoModel> ThongBaoItems
        {
            get => _thongBaoItems;
            set
            {
                if (Equals(ThongBaoItems, value))
                {
                    return;
                }
                _thongBaoItems = value;
                OnPropertyChanged();
            }
        }

        public List<ThongbaoModel> TBList
        {
            get => _tbList;
            set
            {
                if (Equals(TBList, value))
                {
                    return;
                }
                _tbList = value;
                OnPropertyChanged();
            }
        }

        public ThongbaoModel SelectedThongBaoItem
        {
            get => _selectedThongBaoItem;
            set
            {
                if (Equals(_selectedThongBaoItem, value))
                {
                    return;
                }
                _selectedThongBaoItem = value;
                OnPropertyChanged();
            }
        }

        //Commands
        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            private set
            {
                if (Equals(_pageAppearingCommand, value))
                {
                    return;
                }
                _pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }

        private void OnPageAppearing()
        {
            // GetAwaiter does not wait, so the command returns while the list is still loading.
            LoadData().GetAwaiter();
        }

        public async Task LoadData()
        {
            try
            {
                IsBusy = true;
                // Defaults to SV when no role is stored. A role containing STD in any casing also
                // gives SV, and any other role gives GV; for example, EMP_ADMIN gives GV.
                string userType = "SV";
                if (!string.IsNullOrEmpty(Settings.Role))
                {
                    userType = !Settings.Role.ToUpper().Contains("STD") ? "GV" : "SV";
                }
                // Websercive init
                var client = RestService.For<IPageLetAPI>(Constant.WS_SERVER);
                // Example: user u1, code c1 and type SV give u1$$$$$$c1$$$$$$SV.
                var keyStr = $"{UserName}$$$$$${Code}$$$$$${userType}";
                var tb = await client.GetListAsync(keyStr);
                TBList = tb;
                // The collection is a copy of TBList, which LinkCommand searches, and both are
                // replaced together on each load.
                ThongBaoItems = new ObservableCollection<ThongbaoModel>(TBList);
               
            }
            catch (Exception)
            {
            }
            // Reached after success and after the empty catch, so the busy flag is cleared in both
            // cases.
            IsBusy = false;
        }
        public ICommand LinkCommand =>
            new Command<string>(async x =>
            {
                if (x != null)
                {
                    // Searches TBList by JOURNAL_ID, so a link is found only after LoadData has
                    // filled the list.
                    ThongbaoModel tb = TBList.FirstOrDefault(p => p.JOURNAL_ID == x);
                    if (tb != null)
                    {
                        // The warning is shown and awaited first. The link opens after the warning
                        // is closed, whatever the file type.
                        if (tb.CALVIRIX_FILETYPE != "pdf")
                        {
                            await Dialog.DisplayAlertAsync(AppResources.Notification, AppResources.PageLet_Warning, AppResources.Close);
                        }
                        Launcher.OpenAsync(new Uri(tb.CALVIRIX_LINK));
                    }
                }
            });
    }
}
