/*
 * Prism view model that fetches the signed-in student's class list for feedback from a web service
 * and shows it, or shows a notification message when the list is empty. The page-appearing command
 * runs OnPageAppearing, which wraps GetAllClassListAsync in IsBusy. That method refills the shared
 * itemList and lets SetVisibleCtrl pick the term text and whether the message or the list is
 * visible. It then publishes a fresh ObservableCollection. Choosing a row runs ItemSelectedCmd,
 * which passes the chosen class to the detail page through Settings before navigating.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using CALVIRIX.Models;
using CALVIRIX.Views;
using Prism.Commands;
using Prism.Navigation;
using Newtonsoft.Json;
using CALVIRIX.Helpers;
using System.Reflection;
using Settings = CALVIRIX.Helpers.Settings;

namespace CALVIRIX.ViewModels
{
    public class StdFeedbackPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Rebuilt on each load; SetVisibleCtrl reads it, so it must be filled before that call.
        /// </summary>
        public List<LopMonHoc1> itemList;

        private DelegateCommand itemAppearingCommand;
        /// <summary>
        /// Each setter below returns early when the value is unchanged, so PropertyChanged fires
        /// only on a real change.
        /// </summary>
        public DelegateCommand ItemAppearingCommand
        {
            get => this.itemAppearingCommand;
            private set
            {
                if (object.Equals(this.itemAppearingCommand, value))
                    return;
                this.itemAppearingCommand = value;
                this.OnPropertyChanged(nameof(ItemAppearingCommand));
            }
        }

        private DelegateCommand itemSelectedCommand;
        public DelegateCommand ItemSelectedCommand
        {
            get => this.itemSelectedCommand;
            private set
            {
                if (object.Equals(this.itemSelectedCommand, value))
                    return;
                this.itemSelectedCommand = value;
                this.OnPropertyChanged(nameof(ItemSelectedCommand));
            }
        }

        private DelegateCommand pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get => this.pageAppearingCommand;
            private set
            {
                if (object.Equals(this.pageAppearingCommand, value))
                    return;
                this.pageAppearingCommand = value;
                this.OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }

        private LopMonHoc1 selectedItem;
        public LopMonHoc1 SelectedItem
        {
			get => this.selectedItem;
            set
            {
                if (object.Equals(this.selectedItem, value))
                    return;
                this.selectedItem = value;
                this.OnPropertyChanged(nameof(SelectedItem));
            }
        }

        private ObservableCollection<LopMonHoc1> itemsLopMonHoc;
        public ObservableCollection<LopMonHoc1> ItemsLopMonHoc
        {
            get => this.itemsLopMonHoc;
            set
            {
                if (object.Equals(this.itemsLopMonHoc, value))
                    return;
                this.itemsLopMonHoc = value;
                this.OnPropertyChanged(nameof(this.ItemsLopMonHoc));
            }
        }

        private string term;
        public string Term
        {
            get => this.term;
            set
            {
                if (string.Equals(this.term, value, StringComparison.Ordinal))
                    return;
                this.term = value;
                this.OnPropertyChanged(nameof(this.Term));
            }
        }

        private bool isVisibleCalvirixTerm;
        public bool IsVisibleCalvirixTerm
        {
            get => this.isVisibleCalvirixTerm;
            set
            {
                if (this.isVisibleCalvirixTerm == value)
                    return;
                this.isVisibleCalvirixTerm = value;
                this.OnPropertyChanged(nameof(this.IsVisibleCalvirixTerm));
            }
        }

        private bool isVisibleListView;
        public bool IsVisibleListView
        {
            get => this.isVisibleListView;
            set
            {
                if (this.isVisibleListView == value)
                    return;
                this.isVisibleListView = value;
                this.OnPropertyChanged(nameof(this.IsVisibleListView));
            }
        }

        private bool isVisibleMessage;
        public bool IsVisibleMessage
        {
            get => this.isVisibleMessage;
            set
            {
                if (this.isVisibleMessage == value)
                    return;
                this.isVisibleMessage = value;
                this.OnPropertyChanged(nameof(this.IsVisibleMessage));
            }
        }

        private string oprid;
        public string Oprid
        {
            get => this.oprid;
            set
            {
                if (string.Equals(this.oprid, value, StringComparison.Ordinal))
                    return;
                this.oprid = value;
                this.OnPropertyChanged(nameof(this.Oprid));
            }
        }

        /// <summary>
        /// These read Settings on every access, so they reflect what Settings holds at that moment.
        /// </summary>
        public string UserName { get => Settings.UserName; }
        public string Code { get => Settings.Code; }

        public StdFeedbackPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.Feedback_ClassList_Student;
            Message = AppResources.Feedback_Notification;
	        // Oprid joins UserName and Code with a fixed separator and is set only here; it is
	        // appended to the class-list endpoint, so later changes to Settings do not reach the
	        // request.
	        Oprid = $"{UserName}$$$$$$" + Code;

            ItemAppearingCommand = new DelegateCommand(() => ItemAppearing());
            ItemSelectedCommand = new DelegateCommand(async () => await ItemSelectedCmd());
            PageAppearingCommand = new DelegateCommand(async () => await OnPageAppearing());
        }

		async Task OnPageAppearing()
        {
            // IsBusy is cleared after the catch, so it resets both on success and when loading
            // throws; the exception is only logged.
            IsBusy = true;
            try
            {
                await GetAllClassListAsync();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(this.ToString(), MethodBase.GetCurrentMethod().Name+ "::ex:" + ex.Message);
            }
            IsBusy = false;
        }

        public async Task GetAllClassListAsync()
        {
            // A new list on each call, so repeated page appearances replace the classes rather
            // than add to them.
            itemList = new List<LopMonHoc1>();

            // A new HttpClient is created on every call to this method and disposed at its end.
            using var httpClient = new HttpClient();
            var listEndPoint = new Uri(Helpers.Constant.Path.WS_CLASSLIST1 + this.Oprid);

            using var response = await httpClient.GetAsync(listEndPoint);

            // On a non-success status the list stays empty, so SetVisibleCtrl shows the
            // notification message instead of the list.
            if (response.IsSuccessStatusCode)
            {
                // The body is expected to be a JSON array of LopMonHoc1; a deserialization error
                // propagates to OnPageAppearing and is logged there, skipping the visibility
                // update and the collection swap.
                IEnumerable<LopMonHoc1> content = JsonConvert.DeserializeObject<IEnumerable<LopMonHoc1>>(await response.Content.ReadAsStringAsync());
                foreach(var item in content)
                {
                    itemList.Add(item);
                }
            }
			this.SetVisibleCtrl();
			// A new collection is assigned rather than the old one edited, so the setter raises
			// one notification and the bound list is replaced whole.
			this.ItemsLopMonHoc = new ObservableCollection<LopMonHoc1>(this.itemList);
		}

		private async Task ItemSelectedCmd()
		{
            try
            {
                // Nothing happens without a selection; otherwise the item is stored as JSON in
                // Settings.ObjectParameter before navigating, so it is in place when
                // StdFeedbackDetailPage opens.
                if (this.SelectedItem != null)
                {
                    Settings.ObjectParameter = JsonConvert.SerializeObject(this.SelectedItem);
                    await NavigationService.NavigateAsync(nameof(StdFeedbackDetailPage));
                }
            }
            catch { }
		}

        private void ItemAppearing()
		{
        }

		void SetVisibleCtrl()
		{
            // Term is blanked first so an empty result does not keep the previous term label.
            this.Term = "";

			if (itemList.Count > 0)
			{
				// The term comes from the first item only; with three classes, for example, it
				// shows the resource label plus itemList[0].CALVIRIX_FB_TERM, and the list and
				// term become visible while the message is hidden.
				this.Term = $"{AppResources.Feedback_ClassList_Term} {itemList[0].CALVIRIX_FB_TERM}";

				this.IsVisibleMessage = false;
				this.IsVisibleListView = true;
				this.IsVisibleCalvirixTerm = true;
			}
			else
			{
                this.IsVisibleMessage = true;
                this.IsVisibleListView = false;
                this.IsVisibleCalvirixTerm = false;
			}
		}
    }
}
