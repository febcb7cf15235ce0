using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Models.SupportModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CALVIRIX.Services
{
    /// <summary>
    /// The college's help-desk service (support staff, personal notifications). A user is named by
    /// a UserHash, whose hash proves the e-mail. Calls that fail give null.
    /// </summary>
    public class HsService
    {
        private readonly HttpClient _client;
        private static readonly Lazy<HsService> Lazy =
        new Lazy<HsService>(() => new HsService());

        public static HsService Instance => Lazy.Value;

        private static string Url(string service) => $"{Constant.WS_SERVER}hs/{service}";

        public HsService()
        {
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Add("Accept", "application/json");
        }

        /// <summary>
        /// The support staff, of one campus (building code) and department when these are given.
        /// </summary>
        public async Task<IEnumerable<SupporterModel>> GetSupporters(string bldgCd, string deptId)
        {
            return await Get<IEnumerable<SupporterModel>>(
                Url($"Supporters?bldgCd={WebUtility.UrlEncode(bldgCd)}&deptId={WebUtility.UrlEncode(deptId)}"));
        }

        /// <summary>
        /// The kinds of incident a ticket can report, each with the department that handles it.
        /// </summary>
        public async Task<IEnumerable<SP_IncidentModel>> GetIncidents()
        {
            return await Get<IEnumerable<SP_IncidentModel>>(Url("Incidents"));
        }

        /// <summary>
        /// The class the lecturer teaches now, or null when there is none.
        /// </summary>
        public async Task<ClassInfoModel> GetClassInfo(string userName)
        {
            return await Get<ClassInfoModel>(Url($"ClassInfo?userName={WebUtility.UrlEncode(userName)}"));
        }

        /// <summary>
        /// Files a new ticket; true when it was taken.
        /// </summary>
        public async Task<bool> SP_Request(SP_RequestModel request)
        {
            return await Post<object>(Url("SP_Request"), request) is bool ok && ok;
        }

        /// <summary>
        /// The tickets that match the report's filters.
        /// </summary>
        public async Task<IEnumerable<SupportTicketResponse>> SP_Report(SP_ReportRequest request)
        {
            return await Post<IEnumerable<SupportTicketResponse>>(Url("SP_Report"), request);
        }

        /// <summary>
        /// One ticket as it stands now, or null when there is no such ticket.
        /// </summary>
        public async Task<SupportTicketResponse> SP_GetTicket(int ticketId)
        {
            return await Get<SupportTicketResponse>(Url($"SP_Ticket/{ticketId}"));
        }

        /// <summary>
        /// The supporter takes the ticket for their department; true when done.
        /// </summary>
        public async Task<bool> SP_Assign(SupportAssignModel model)
        {
            return await Post<object>(Url("SP_Assign"), model) is bool ok && ok;
        }

        /// <summary>
        /// The supporter marks their part of the ticket done; true when done.
        /// </summary>
        public async Task<bool> SP_Done(SupportAssignModel model)
        {
            return await Post<object>(Url("SP_Done"), model) is bool ok && ok;
        }

        /// <summary>
        /// The dynamic notifications meant for the user, a student ("SV") or staff member ("GV").
        /// </summary>
        public async Task<IEnumerable<MyNotifyModel>> GetMyNotify(UserHash user, string userType)
        {
            return await Post<IEnumerable<MyNotifyModel>>(Url($"MyNotify?userType={WebUtility.UrlEncode(userType)}"), user);
        }

        /// <summary>
        /// The college's contacts: its offices and services with their phone and e-mail.
        /// </summary>
        public async Task<IEnumerable<Contact>> GetContact()
        {
            return await Get<IEnumerable<Contact>>(Url("Contacts"));
        }

        /// <summary>
        /// The greeting card template of that id, for the user.
        /// </summary>
        public async Task<NotifyTemplate> GetTemplate(UserHash user, string idTemplate)
        {
            return await Post<NotifyTemplate>(Url($"Template?id={WebUtility.UrlEncode(idTemplate)}"), user);
        }

        /// <summary>
        /// The user's lunch registration for today, or null when there is none.
        /// </summary>
        public async Task<FoodRegisterResponseModel> GetFoodToday(UserHash user)
        {
            return await Post<FoodRegisterResponseModel>(Url("FoodToday"), user);
        }

        /// <summary>
        /// The campuses whose canteen serves lunch, with the window in which a registration can
        /// be changed.
        /// </summary>
        public async Task<IEnumerable<FoodConfig>> GetFoodConfig(string userName, string code)
        {
            return await Get<IEnumerable<FoodConfig>>(
                Url($"FoodConfig?userName={WebUtility.UrlEncode(userName)}&code={WebUtility.UrlEncode(code)}"));
        }

        /// <summary>
        /// The user's lunch registrations: with the cancelled ones when withCancelled is true.
        /// </summary>
        public async Task<IEnumerable<FoodRegisterResponseModel>> GetFoodHistory(UserHash user, bool withCancelled)
        {
            return await Post<IEnumerable<FoodRegisterResponseModel>>(Url($"FoodHistory?withCancelled={withCancelled}"), user);
        }

        /// <summary>
        /// Registers each day; the days that could not be registered (dd-MM-yyyy).
        /// </summary>
        public async Task<List<string>> FoodRegister(List<FoodRegisterModel> days)
        {
            return await Post<List<string>>(Url("FoodRegister"), days);
        }

        /// <summary>
        /// Rates the lunch the user checked in to; the point kept, or empty when refused.
        /// </summary>
        public async Task<string> RateFoodRecord(FoodRateModel rate)
        {
            return await Post<string>(Url("FoodRate"), rate);
        }

        /// <summary>
        /// Cancels a registration; non-empty when done.
        /// </summary>
        public async Task<string> CancelFoodRecord(FoodEditModel edit)
        {
            return await Post<string>(Url("FoodEdit"), edit);
        }

        /// <summary>
        /// Moves a registration to edit.Campus; non-empty when done.
        /// </summary>
        public async Task<string> UpdateFoodRecord(FoodEditModel edit)
        {
            return await Post<string>(Url("FoodEdit"), edit);
        }

        /// <summary>
        /// Every user's registrations in the report's days, to a canteen manager.
        /// </summary>
        public async Task<IEnumerable<FoodRegisterResponseModel>> GetFoodReport(ReportRequest request)
        {
            return await Post<IEnumerable<FoodRegisterResponseModel>>(Url("FoodReport"), request);
        }

        /// <summary>
        /// Checks a user in to today's lunch, as the canteen's QR code does; the check-in code, or
        /// empty when refused.
        /// </summary>
        public async Task<string> CheckInFood(FoodCheckInModel checkIn)
        {
            return await Post<string>(Constant.Path.FoodCheckin, checkIn);
        }

        /// <summary>
        /// The rated lunches of a campus, to a canteen manager.
        /// </summary>
        public async Task<IEnumerable<FoodRegisterResponseModel>> GetFoodReportRate(ReportRateRequest request)
        {
            return await Post<IEnumerable<FoodRegisterResponseModel>>(Url("FoodReportRate"), request);
        }

        /// <summary>
        /// The answer of a URL as plain text.
        /// </summary>
        public async Task<string> GetData(string url)
        {
            try
            {
                var response = await _client.GetAsync(new Uri(url));
                if (response.IsSuccessStatusCode)
                    return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("HsService", "GetData::" + ex.Message);
            }
            return null;
        }

        private async Task<T> Get<T>(string url) where T : class
        {
            try
            {
                return await Read<T>(await _client.GetAsync(new Uri(url)));
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("HsService", url + "::" + ex.Message);
                return null;
            }
        }

        private async Task<T> Post<T>(string url, object body) where T : class
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                return await Read<T>(await _client.PostAsync(new Uri(url), content));
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("HsService", url + "::" + ex.Message);
                return null;
            }
        }

        private static async Task<T> Read<T>(HttpResponseMessage response) where T : class
        {
            if (!response.IsSuccessStatusCode)
                return null;
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
