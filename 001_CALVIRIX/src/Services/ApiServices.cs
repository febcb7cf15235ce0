/*
 * Wraps the calls to the backend web services behind one shared instance. LoginAsync posts the
 * credentials and, on success, fetches the role. GetRoleAsync parses a '#'-delimited employee
 * record, and the other methods fetch videos, post log entries and read the log level. Every
 * request goes through the one HttpClient built in the constructor. Failures mostly come back as
 * null, or "0" for the log level, but LoginAsync, GetVideos and AddLog have no catch, so errors
 * thrown by the client reach their callers.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace CALVIRIX.Services
{
    public class ApiServices
    {
        /// <summary>
        /// Built once per instance and reused by every request, so default headers added in the
        /// constructor apply to all calls.
        /// </summary>
        private readonly HttpClient _client;
        /// <summary>
        /// Builds the instance on first access to Instance; the constructor is still public, so
        /// code calling new gets a separate client.
        /// </summary>
        private static readonly Lazy<ApiServices> Lazy =
        new Lazy<ApiServices>(() => new ApiServices());

        public static ApiServices Instance => Lazy.Value;

        public ApiServices()
        {
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Add("Accept", "application/json");
        }

        /// <summary>
        /// Check is valid login.
        /// </summary>
        public async Task<LoginModel> LoginAsync(string username, string password)
        {
            // The name is upper-cased before encoding, and this encoded form is what goes into the
            // role URL and the returned LoginModel.
            username = WebUtility.UrlEncode(username.ToUpper());
            password = WebUtility.UrlEncode(password);
            var url = new Uri(Constant.Path.WS_AUTHENTICATE);
            var form = new StringContent($"u={username}&p={password}", Encoding.UTF8, "application/x-www-form-urlencoded");
            var response = await _client.PostAsync(url, form);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();
                // A successful body starts with a quote and "true", followed by the session code.
                // A body "\"trueXYZ\"" gives the code XYZ once the marker and all quotes are
                // removed; any other body falls through to null.
                if (result.StartsWith("\"true", StringComparison.Ordinal))
                {
                    var code = result.Replace("\"true", "").Replace("\"", "");

                    var roleUrl = new Uri($"{Constant.Path.WS_ROLE}{username}$$$$$${code}");
                    var roleResponse = await _client.GetAsync(roleUrl);
                    // If the role request fails, the login still succeeds, with the role STD.
                    if (roleResponse.IsSuccessStatusCode)
                    {
                        var role = await roleResponse.Content.ReadAsStringAsync();
                        var loginModel = new LoginModel { UserName = username, Code = code, Role = role };
                        return loginModel;
                    }

                    {
                        var loginModel = new LoginModel { UserName = username, Code = code, Role = "STD" };
                        return loginModel;
                    }
                }
            }

            {
                return null;
            }
        }

        public async Task<EmpRoleModel> GetRoleAsync(string username, string code)
        {
            try
            {
                username = WebUtility.UrlEncode(username.ToUpper());
                code = WebUtility.UrlEncode(code);
                var url = new Uri($"{Constant.Path.EmpRole}{username}$$CALVIRIX$${code}");
                var response = await _client.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var fields = result.Split('#');
                    // At least eight fields are needed, and any after the eighth are ignored. Each
                    // flag is true when its field contains "true" anywhere.
                    if (fields.Length > 7)
                    {
                        return new EmpRoleModel { IsFaculty = fields[0].Contains("true"), IsDean = fields[1].Contains("true"), IsApproved = fields[2].Contains("true")
                            , EmpId = fields[3], Name = fields[4], IsManageFood = fields[5].Contains("true")
                            , IsConsumeFood = fields[6].Contains("true"), ViewReportSupport = fields[7].Contains("true") };
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached on a non-success status, too few fields or any exception inside the try,
            // such as a network error.
            return null;
        }

        public async Task<IEnumerable<VideoModel>> GetVideos()
        {
            var url = new Uri($"{Constant.Path.Videos}");
            var response = await _client.GetAsync(url);

            // A non-success status gives null rather than an empty sequence, so callers must check
            // for it.
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<IEnumerable<VideoModel>>(await response.Content.ReadAsStringAsync());
            else
                return null;
        }

        public async Task AddLog(LogModel model)
        {
            var url = Constant.Path.Log;
            HttpContent c = new StringContent(JsonConvert.SerializeObject(model));
            c.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            // The response is never inspected, and ConfigureAwait(false) lets the rest run off the
            // caller's context.
            await _client.PostAsync(url, c).ConfigureAwait(false);
        }

        public async Task<string> GetLogLevel()
        {
            try
            {
                var url = Constant.Path.LogLevel;
                var response = await _client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch
            {
            }
            // Both a non-success status and any exception give "0".
            return "0";
        }
    }
}
