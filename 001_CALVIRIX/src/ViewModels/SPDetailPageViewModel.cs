/*
 * Shows one support request and works out which action the signed-in user may take on it.
 * Navigation passes in a ticket under the "model" key. OnNavigatedTo stores it, and RefreshData
 * fetches a fresh copy by its id. ProcessData then rebuilds the update list, the incident list and
 * its height, and sets either the Done or the Assign flag together with DeptId. Both commands run
 * ActionAsync, which asks for confirmation, sends DeptId and the ticket's campus to the service,
 * and on success runs RefreshData again so the flags follow the new state.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models.SupportModel;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CALVIRIX.ViewModels
{
    public class SPDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// UserName is sent by ActionAsync as both the user name and the operator id, and
        /// ProcessData matches it against supporter entries.
        /// </summary>
        public string UserName { get { return Settings.UserName; } }

        public string Code { get { return Settings.Code; } }

        public string Name { get { return Settings.Name; } }

        /// <summary>
        /// RefreshData replaces Ticket wholesale, and ProcessData derives all the other display
        /// state from it.
        /// </summary>
        private SupportTicketResponse ticket;

        public SupportTicketResponse Ticket
        {
            get { return ticket; }
            set
            {
                // Setting an equal value returns early, so no change notification is raised.
                if (Equals(ticket, value))
                {
                    return;
                }

                ticket = value;
                OnPropertyChanged(nameof(Ticket));
            }
        }

        private DelegateCommand updateCommand;

        public DelegateCommand UpdateCommand
        {
            get { return updateCommand; }
            private set
            {
                if (Equals(updateCommand, value))
                {
                    return;
                }

                updateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }

        private ObservableCollection<SP_IncidentModel> incidents;

        public ObservableCollection<SP_IncidentModel> Incidents
        {
            get { return incidents; }
            set
            {
                if (Equals(Incidents, value))
                {
                    return;
                }

                incidents = value;
                OnPropertyChanged(nameof(Incidents));
            }
        }

        private ObservableCollection<SP_UpdateContentModel> supporters;

        public ObservableCollection<SP_UpdateContentModel> Supporters
        {
            get { return supporters; }
            set
            {
                if (Equals(Supporters, value))
                {
                    return;
                }

                supporters = value;
                OnPropertyChanged(nameof(Supporters));
            }
        }

        /// <summary>
        /// ProcessData assigns a new list on each run, so the setter's reference comparison always
        /// notifies the view, even when the contents are the same.
        /// </summary>
        private List<SP_UpdateContentModel> updateContents;

        public List<SP_UpdateContentModel> UpdateContents
        {
            get { return updateContents; }
            set
            {
                if (Equals(UpdateContents, value))
                {
                    return;
                }

                updateContents = value;
                OnPropertyChanged(nameof(UpdateContents));
            }
        }

        /// <summary>
        /// ProcessData sets at most one of the two flags to true: Done is considered when the user
        /// already has an update entry, and Assign only when the user has none.
        /// </summary>
        private bool showButtonDone;

        public bool ShowButtonDone
        {
            get { return showButtonDone; }
            set
            {
                if (showButtonDone == value)
                {
                    return;
                }

                showButtonDone = value;
                OnPropertyChanged(nameof(ShowButtonDone));
            }
        }

        private bool showButtonAssign;

        public bool ShowButtonAssign
        {
            get { return showButtonAssign; }
            set
            {
                if (showButtonAssign == value)
                {
                    return;
                }

                showButtonAssign = value;
                OnPropertyChanged(nameof(ShowButtonAssign));
            }
        }

        /// <summary>
        /// Starts at 60 before any data arrives, then becomes 50 per incident: 3 incidents give
        /// 150, and none give 0.
        /// </summary>
        private int heightIncident;

        public int HeightIncident
        {
            get { return heightIncident; }
            set
            {
                if (heightIncident == value)
                {
                    return;
                }

                heightIncident = value;
                OnPropertyChanged(nameof(HeightIncident));
            }
        }

        /// <summary>
        /// ActionAsync sends this as the supporter's DeptID. ProcessData takes it from the user's
        /// own update entry or supporter record, and it keeps its last value when neither button is
        /// shown.
        /// </summary>
        private string deptId;

        public string DeptId
        {
            get { return deptId; }
            set
            {
                if (string.Equals(deptId, value, StringComparison.Ordinal))
                {
                    return;
                }

                deptId = value;
                OnPropertyChanged(nameof(DeptId));
            }
        }

        private DelegateCommand doneCommand;

        public DelegateCommand DoneCommand
        {
            get { return doneCommand; }
            private set
            {
                if (Equals(doneCommand, value))
                {
                    return;
                }

                doneCommand = value;
                OnPropertyChanged(nameof(DoneCommand));
            }
        }

        private DelegateCommand assignCommand;

        public DelegateCommand AssignCommand
        {
            get { return assignCommand; }
            private set
            {
                if (Equals(assignCommand, value))
                {
                    return;
                }

                assignCommand = value;
                OnPropertyChanged(nameof(AssignCommand));
            }
        }

        public SPDetailPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.Support_Request;
            HeightIncident = 60;
            Incidents = new ObservableCollection<SP_IncidentModel>();
            DoneCommand = new DelegateCommand(async () => await DoneAsync());
            AssignCommand = new DelegateCommand(async () => await AssignAsync());
        }

        private async Task AssignAsync()
        {
            await ActionAsync("assign");
        }

        /// <summary>
        /// Only "assign" and "done" reach the service; any other string leaves checkResult false,
        /// so nothing is sent and no refresh follows.
        /// </summary>
        private async Task ActionAsync(string action)
        {
            try
            {
                // If the user declines, nothing is built or sent, and execution falls through to
                // clear IsBusy.
                if (await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Confirm_Message + AppResources.Submit, AppResources.Agree, AppResources.DisAgree))
                {
                    IsBusy = true;
                    // Relies on Ticket and DeptId already being filled by ProcessData; DeptId is
                    // the department that made the visible button appear.
                    SupportAssignModel model = new SupportAssignModel
                    {
                        TicketId = Ticket.TicketId,
                        UserName = UserName,
                        Supporter = new SupporterModel
                        {
                            DeptID = DeptId,
                            CALVIRIX_BLDG_CD = Ticket.Campus,
                            CALVIRIX_OPRID = UserName,
                            Name = Profile.Role.Name
                        }
                    };
                    bool checkResult = false;
                    if (action == "assign")
                    {
                        checkResult = await HsService.Instance.SP_Assign(model);
                    }
                    else if (action == "done")
                    {
                        checkResult = await HsService.Instance.SP_Done(model);
                    }
                    // Only a true result refreshes; a false result leaves the screen unchanged and
                    // shows no message.
                    if (checkResult)
                    {
                        await RefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the method name and message, not rethrown, so IsBusy is
                // still cleared below.
                LogDb.Instance.Error(nameof(SPDetailPageViewModel), $"{MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }

            // Reached after success, after a declined confirmation, and after a logged error.
            IsBusy = false;
        }

        private async Task DoneAsync()
        {
            await ActionAsync("done");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // A null ticket sends the user straight back without any fetch.
                Ticket = parameters.GetValue<SupportTicketResponse>("model");
                if (Ticket == null)
                {
                    GoBackAsync();
                }
                else
                {
                    // RefreshData is started but not awaited, so this method returns before the
                    // fresh ticket arrives; RefreshData's own catch logs any failure.
                    RefreshData().GetAwaiter();
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(SPDetailPageViewModel), $"{MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
        }

        private async Task RefreshData()
        {
            try
            {
                // The id of the current ticket fetches the server copy, which then replaces
                // Ticket.
                Ticket = await HsService.Instance.SP_GetTicket(Ticket.TicketId);
                if (Ticket == null)
                {
                    // A null result navigates back and skips ProcessData.
                    GoBackAsync();
                    return;
                }
                await ProcessData();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(SPDetailPageViewModel), $"{MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
        }

        private async Task ProcessData()
        {
            try
            {
                // Both flags are reset first, so a refresh after an action hides any button that
                // no longer applies.
                IsBusy = true;
                ShowButtonDone = false;
                ShowButtonAssign = false;
                // Update Contents
                // A ticket that no one has taken may come with no update list; it counts as empty.
                UpdateContents = new List<SP_UpdateContentModel>(Ticket.UpdatedContent ??= new List<SP_UpdateContentModel>());
                // Incidents
                List<SP_IncidentModel> temps = new List<SP_IncidentModel>();
                // When the incident list is null, no incidents are shown, since temps stays empty.
                if (Ticket.Issues != null && Ticket.UpdatedContent != null)
                {
                    // Every incident is kept. Each one is marked from the first update whose
                    // supporter DeptID starts with the incident's three-character DeptID.
                    foreach (var inc in Ticket.Issues)
                    {
                        // For example, an update by a supporter with DeptID "ABC12" matches an
                        // incident whose DeptID is "ABC".
                        var status = Ticket.UpdatedContent.Where(p => p.Supporter.DeptID.Substring(0, 3) == inc.DeptID)
                            .Select(p => p.Status).FirstOrDefault();
                        // An empty or missing status leaves IsDone as it came from the server; any
                        // status other than "done" sets it to false.
                        if (!string.IsNullOrEmpty(status))
                        {
                            inc.IsDone = status == "done";
                        }
                        temps.Add(inc);
                    }
                }

                Incidents = new ObservableCollection<SP_IncidentModel>(temps);
                // The height is derived from the new count, e.g. 4 incidents give 200.
                HeightIncident = Incidents.Count() * 50;
                // deptids is a deferred query over Incidents and is evaluated again at each Count
                // and Any below.
                var deptids = Incidents.Select(p => p.DeptID).Distinct();

                // Supporters
                var supporters = await HsService.Instance.GetSupporters("", "");

                // Ticket action
                // Check supporter for done
                var checkDone = UpdateContents.FirstOrDefault(p => p.Supporter.CALVIRIX_OPRID == UserName);
                // An existing update entry for the user rules out Assign; only Done is considered.
                if (checkDone != null)
                {
                    // An entry that is already "done" shows no button at all.
                    if (checkDone.Status != "done")
                    {
                        ShowButtonDone = true;
                        DeptId = checkDone.Supporter.DeptID;
                    }
                }
                else
                {
                    // Check supporter for work
                    if (deptids.Count() > 0)
                    {
                        // Looks up the user's own record in the supporter list returned by
                        // GetSupporters with empty arguments.
                        var supporter = supporters.FirstOrDefault(p => p.CALVIRIX_OPRID == UserName);
                        // Assign shows only when all of these hold: the building code is not
                        // blank; no update exists yet from the same three-character department
                        // prefix and the same building; some incident's DeptID equals that prefix;
                        // and the ticket's campus equals the building code, ignoring case. For
                        // example, a supporter with DeptID "ABC12" and building "north" qualifies
                        // for campus "NORTH" with incident "ABC" when no "ABC" supporter at
                        // "north" has an update yet.
                        if (supporter != null && !string.IsNullOrEmpty(supporter.CALVIRIX_BLDG_CD) &&
                            supporter.CALVIRIX_BLDG_CD.Trim().Length > 0
                            && UpdateContents.FirstOrDefault(p =>
                                p.Supporter.DeptID.Substring(0, 3) == supporter.DeptID.Substring(0, 3)
                                && p.Supporter.CALVIRIX_BLDG_CD == supporter.CALVIRIX_BLDG_CD) == null &&
                            deptids.Any(p => p == supporter.DeptID.Substring(0, 3))
                            && Ticket.Campus.ToUpper() == supporter.CALVIRIX_BLDG_CD.ToUpper())
                        {
                            ShowButtonAssign = true;
                            DeptId = supporter.DeptID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(SPDetailPageViewModel), $"{MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }

            // Cleared after both success and a logged error, so the busy state never stays on
            // after this method returns.
            IsBusy = false;
        }
    }
}
