/*
 * Drives the support-request page. Each time the page appears, faculty users get their class info,
 * which prefills Campus and Room. Every user gets the incident list, sorted by DeptID then Name.
 * Tapping an incident flips its Checked flag and rebuilds the sorted collection. Submitting checks
 * campus, room and at least one checked incident, asks for confirmation, then sends an
 * SP_RequestModel through HsService and goes back on success. All steps share the Incidents
 * collection, Campus, Room, ClassInfo and IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Models.SupportModel;
using CALVIRIX.Services;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace CALVIRIX.ViewModels
{
    public class SPRequestPageViewModel : BaseViewModel
    {
        #region ---Constructor ---
        /// <summary>
        /// ClassInfo starts as an empty model rather than null. For non-faculty users LoadData
        /// never replaces it, and SendRequest still reads its GIOVAO and GIORA.
        /// </summary>
        public SPRequestPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title                   = AppResources.Support_Request;
            Incidents               = new ObservableCollection<SP_IncidentModel>();
            ClassInfo               = new ClassInfoModel();
            SubmitCommand           = new DelegateCommand(async () => await SendRequest());
            PageAppearingCommand    = new DelegateCommand(async () => await OnPageAppearing());
            // This starting height stays until LoadData sets it from the incident count. For
            // example, 10 incidents give the same 460.
            HeightInc               = 460;
            SelectedCommand         = new DelegateCommand(() => CheckItem());
        }
        #endregion
        #region ---Private properties ---
        DelegateCommand pageAppearingCommand;
        ClassInfoModel classInfo;
        string campus;
        string room;
        /// <summary>
        /// Note starts as an empty string, so a request sent without typing a note carries ""
        /// rather than null.
        /// </summary>
        string note = "";
        ObservableCollection<SP_IncidentModel> incidents;
        DelegateCommand submitCommand;
        int heightInc;
        SP_IncidentModel selectedItem;
        DelegateCommand selectedCommand;
        #endregion
        #region ---Public properties ---
        public DelegateCommand PageAppearingCommand
        {
            get { return pageAppearingCommand; }
            private set
            {
                if (Equals(pageAppearingCommand, value)) { return; }
                pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads Settings on every get and raises no change notification, so a binding only sees
        /// the value current when it reads.
        /// </summary>
        public string UserName
        {
            get { return Settings.UserName; }
        }

        public string Code
        {
            get { return Settings.Code; }
        }

        public string Name
        {
            get { return Settings.Name; }
        }

        /// <summary>
        /// Evaluated on each read as two-digit day, two-digit month and four-digit year joined by
        /// dashes.
        /// </summary>
        public string DateRegString
        {
            get { return DateTime.Now.ToString("dd-MM-yyyy");  }
        }

        public ClassInfoModel ClassInfo
        {
            get
            {
                return classInfo;
            }
            set
            {
                if (Equals(classInfo, value)) { return; }
                classInfo = value;
                OnPropertyChanged();
            }
        }

        public string Campus
        {
            get { return campus; }
            set
            {
                if (string.Equals(campus, value, StringComparison.Ordinal)) { return; }
                campus = value;
                OnPropertyChanged();
            }
        }

        public string Room
        {
            get { return room; }
            set
            {
                if (string.Equals(room, value, StringComparison.Ordinal)) { return; }
                room = value;
                OnPropertyChanged();
            }
        }

        public string Note
        {
            get { return note; }
            set
            {
                if (string.Equals(note, value, StringComparison.Ordinal)) { return; }
                note = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<SP_IncidentModel> Incidents
        {
            get
            {
                return incidents;
            }
            set
            {
                if (Equals(Incidents, value)) { return; }
                incidents = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SubmitCommand
        {
            get { return submitCommand; }
            private set
            {
                if (Equals(submitCommand, value)) { return; }
                submitCommand = value;
                OnPropertyChanged();
            }
        }

        public int HeightInc
        {
            get
            {
                return heightInc;
            }
            set
            {
                if (heightInc == value)
                    return;
                heightInc = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CheckItem reads this to find which incidents to toggle. Nothing in this class clears it
        /// after a toggle.
        /// </summary>
        public SP_IncidentModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (Equals(selectedItem, value)) { return; }
                selectedItem = value;
                OnPropertyChanged();
            }
        }       

        public DelegateCommand SelectedCommand
        {
            get { return selectedCommand; }
            private set
            {
                if (Equals(selectedCommand, value)) { return; }
                selectedCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region ---Private Helpers ---
        /// <summary>
        /// Does nothing when no item is selected. Otherwise it flips Checked on every incident
        /// whose Id equals the selected Id, so entries sharing an Id toggle together.
        /// </summary>
        void CheckItem()
        {
            if(SelectedItem != null)
            {
                // iss refers to the same collection, not a copy, so the flipped objects are the
                // ones placed in the new collection.
                ObservableCollection<SP_IncidentModel> iss = Incidents;
                iss.Where(p => p.Id == SelectedItem.Id).ToList().ForEach(p => { p.Checked = !p.Checked; });
                // Assigning a new collection rather than editing in place raises PropertyChanged
                // for Incidents, so the bound list redraws with the new Checked values. It holds
                // the same objects in DeptID then Name order.
                Incidents = new ObservableCollection<SP_IncidentModel>(iss.OrderBy(p => p.DeptID).ThenBy(p => p.Name));
            }
            
        }
        /// <summary>
        /// Returns silently when Incidents is null. The campus and room check runs before IsBusy is
        /// set, so that early return leaves IsBusy as it was.
        /// </summary>
        async Task SendRequest()
        {
            if(Incidents != null)
            {
                if(string.IsNullOrEmpty(Campus) || string.IsNullOrEmpty(Room))
                {
                    await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Data_Invalid + ": " + AppResources.Campus + "," + AppResources.Room, AppResources.Close);
                    return;
                }
                IsBusy = true;
                // Only checked incidents go into the request, in their current sorted order.
                List<SP_IncidentModel> iss = new List<SP_IncidentModel>();
                foreach (var item in Incidents)
                {
                    if (item.Checked)
                        iss.Add(item);
                }
                // With no incident checked, an alert is shown instead. If the user declines the
                // confirmation, nothing is sent, and IsBusy is reset at the end.
                if(iss.Count > 0)
                {
                    var Confirm = await Dialog.DisplayAlertAsync(AppResources.Confirmation, AppResources.Confirm_Message + AppResources.Submit.ToLower(), AppResources.Agree, AppResources.DisAgree);
                    if (Confirm)
                    {
                        // TimeRange joins ClassInfo.GIOVAO and GIORA with a colon, so "7" and "9"
                        // become "7:9". For non-faculty users both come from the empty model set
                        // in the constructor. CreatedFrom is always "APP", and CreatedBy comes
                        // from Settings.Name.
                        SP_RequestModel r = new SP_RequestModel()
                        {
                            Campus = Campus,
                            CreatedBy = Name,
                            CreatedFrom = "APP",
                            RoomNo = Room,
                            TimeRange = ClassInfo.GIOVAO + ":" + ClassInfo.GIORA,
                            UserName = UserName,
                            Note = Note,
                            Issues = iss
                        };
                        // Campus validity is decided by the built model, after the earlier
                        // non-empty check has passed.
                        if (r.IsValidCampus)
                        {
                            // When the service reports false, the Update_Fail alert is shown and
                            // the page stays open with the checked items intact.
                            if (await HsService.Instance.SP_Request(r))
                            {
                                IsBusy = false;
                                this.GoBackAsync();
                            }
                            else
                            {
                                await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Update_Fail, AppResources.Close);
                            }
                        }  
                        else
                        {
                            await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Data_Invalid + ": " + AppResources.Campus, AppResources.Close);
                        }                    
                    }
                }
                else
                {
                    await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Data_Invalid + " " + AppResources.Incident.ToLower(), AppResources.Close);
                }
                // Reached on every path after the campus and room check, including a declined
                // confirmation and a failed send.
                IsBusy = false;
            }           
        }

        /// <summary>
        /// Runs on every appearance. Each run replaces Incidents with freshly fetched items, and
        /// for faculty with class info it overwrites Campus and Room.
        /// </summary>
        async Task OnPageAppearing()
        {
            await LoadData();
        }

        /// <summary>
        /// Message is cleared first. Any exception is logged with the method name and exception
        /// text, and no alert is shown. IsBusy is reset after the catch on every path.
        /// </summary>
        async Task LoadData()
        {
            IsBusy = true;
            Message = "";
            try
            {
                if(Profile.Role.IsFaculty)
                {
                    ClassInfoModel info = await HsService.Instance.GetClassInfo(UserName);
                    if(info != null)
                    {
                        ClassInfo = info;
                        Campus = ClassInfo.BLDG_CD;
                        Room = ClassInfo.ROOM;
                    }
                }
                IEnumerable<SP_IncidentModel> issues = await HsService.Instance.GetIncidents();
                if (issues != null)
                {
                    // Count() walks the sequence once and the sort walks it again. For example, 3
                    // incidents give 3 × 46 = 138.
                    HeightInc = issues.Count() * 46;
                    Incidents = new ObservableCollection<SP_IncidentModel>(issues.OrderBy(p => p.DeptID).ThenBy(p => p.Name));
                }
                else
                {
                    // When the service returns null, the previous Incidents and HeightInc are kept
                    // and only the NoData alert is shown.
                    await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.NoData, AppResources.Close);
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(SPRequestPageViewModel), MethodBase.GetCurrentMethod()?.Name + "::" + ex.Message);
            }
            IsBusy = false;
        }
        #endregion
    }
}
