/*
 * Handles a scanned QR code by telling apart two kinds of payload. Text that deserializes as JSON
 * into a food model is sent as a food check-in. Any other text is treated as a dash-separated
 * event code, checked against an MD5 digest, and then posted as event attendance. Both paths hide
 * and stop the scanner before calling the server. The server helpers post JSON with a new
 * HttpClient and return the reply string, or an empty string on failure, which callers treat as a
 * rejected scan.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using CALVIRIX.Models;
using System.Security.Cryptography;
using CALVIRIX.Helpers;
using XamForms.Controls;
using ZXing;

namespace CALVIRIX.Views
{
    public partial class ScanQrCodePage : ContentPage
    {
        /// <summary>
        /// These are read from Settings on every access, so the values current at request time are
        /// the ones sent.
        /// </summary>
        private string Username =>Settings.UserName;
        private string Code => Settings.Code;
        public ScanQrCodePage()
        {
            InitializeComponent();
            // Both result panels start hidden, and only ProcessFoodScan later shows one.
            success.IsVisible =false;
            fail.IsVisible =false;
        }
        public void Handle_OnScanResult(Result result)
        {
            try
            {
                // The scan callback's work is moved onto the main thread so that page controls,
                // alerts and navigation are touched there.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (!string.IsNullOrEmpty(result.Text))
                    {
                        FoodQRModel food = null;
                        try
                        {
                            // Text that isn't valid JSON throws JsonException, which leaves food
                            // null and sends the scan down the event path below. JSON text that is
                            // just null also yields null here.
                            food = JsonConvert.DeserializeObject<FoodQRModel>(result.Text);
                        }
                        catch (JsonException)
                        {
                        }
                        if (food != null)
                        {
                            await ProcessFoodScan(food);
                        }
                        else
                        {
                            // An event code has the form id-hash-title, for example "42-<32 hex
                            // chars>-Party".
                            await ProcessEvent(result);
                        }
                    }
                });
            }
            catch
            {

            }
        }
        public async Task ProcessFoodScan(FoodQRModel m)
        {
            fail.IsVisible = false;
            success.IsVisible = false;
            var serectKey = CALVIRIX.Helpers.Settings.SerectKey;

            var email =CALVIRIX.Helpers.Settings.Email;
            // The email and secret key are combined by Util.GenerateHashKey, and the result is
            // sent as the check-in hash.
            var hashCode= Helpers.Util.GenerateHashKey(email, serectKey);
            _scanView.IsVisible = false;
            // The camera is stopped so that no further scan results fire while the request is
            // pending.
            _scanView.IsScanning = false;

            var  code= await CheckInFood(hashCode, m.Campus);
            // A non-empty reply is the check-in code the server returned. An empty reply means the
            // request failed or was refused.
            if(!string.IsNullOrEmpty(code))
            {
                success.IsVisible = true;
                lbName.Text = Helpers.Settings.Name;
                lbCampus.Text = m.Campus.ToUpper();
                lbCode.Text = code;
                lbDay.Text = DateTime.Now.Date.ToString("dd-MM-yyyy");
            }
            else
            {
                fail.IsVisible = true;
            }

            txtResult.Text = "";
           
            // This keeps exactly one of the two panels visible whatever happened above.
            fail.IsVisible =!success.IsVisible;
        }
        public async Task ProcessEvent(Result result)
        {
            // Only the first three parts are used, so a title that itself contains a dash keeps
            // only its text up to that dash.
            var data = result.Text.Split('-');
            if (data.Length >= 3)
            {
                string eventId = data[0];
                string hash = data[1];
                string eventTitle = data[2];
                // Quote characters are removed from the title before it is sent as the event
                // description.
                eventTitle = eventTitle.Replace("'", "");
                eventTitle = eventTitle.Replace("\"", "");
                using (var md5Hash = MD5.Create())
                {
                    // The hash part must equal the MD5 hex of the trimmed id followed by
                    // "calvirix". The id is trimmed but the hash is not, so surrounding spaces in
                    // the hash make the check fail.
                    bool valid = VerifyMd5Hash(md5Hash, eventId.Trim() + "calvirix", hash);
                    if (valid)
                    {
                        txtResult.Text = "Waiting or try again...";
                        _scanView.IsVisible = false;
                        _scanView.IsScanning = false;
                        var ret = await UpdateData(Username, Code, eventId, eventTitle);
                        if (!string.IsNullOrEmpty(ret))
                        {
                            // The reply is lowercased and matched against fixed server phrases,
                            // and the first match picks the alert. Only the success phrase pops
                            // this page.
                            if (ret.ToLower().Contains("thời gian"))
                            {
                                await DisplayAlert("Alert", "Time is invalid.", "OK");

                            }
                            else if (ret.ToLower().Contains("thành công"))
                            {
                                await DisplayAlert("Alert", "Successful scanning.", "OK");
                                txtResult.Text = "Successful scanning.";
                                await Navigation.PopAsync();
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Please, try again.", "OK");
                            }
                        }
                        else
                        {
                            // UpdateData returns an empty string after any failed request, and
                            // that case is reported as an invalid code.
                            await DisplayAlert("Alert", "Invalid QR Coding.", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "Invalid QR Coding.", "OK");

                    }
                }
            }
            else
            {
                await DisplayAlert("Alert", "Invalid QR Coding.", "OK");
            }
        }
        static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // OrdinalIgnoreCase lets uppercase hex in the QR text match the lowercase digest.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            return false;
        }
        static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16 MD5 bytes become 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        private async Task<string> UpdateData(string userName, string code, string eventId, string eventTitle)
        {
            string result = string.Empty;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    Uri uri = new Uri(Constant.Path.WS_EVENT_QR);
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(new EventQrModel { Code = code, EventId = eventId, UserName = userName, Descr = eventTitle }));
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                    var response = await client.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode)
                    {
                        // The body must be a JSON string literal such as "\"ok\"". Any other body
                        // throws, and the catch then returns the empty result.
                        result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch
            {
                // Network, URI or parse errors all come back as an empty string, which callers
                // read as failure.
                return result;
            }

            return result;
        }
        private async Task<string> CheckInFood(string hash, string campus)
        {
            string result = string.Empty;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    Uri uri = new Uri(Constant.Path.FoodCheckin);
                    // The current Username is sent both as the person checked in and as the one
                    // doing the check-in.
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(new FoodCheckInModel { CampusCheckIn=campus , 
                    CheckInBy=Username,
                    UserName=Username,
                    Hash=hash}));
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                   
                    var response = await client.PostAsync(uri, content);
                    if (response.IsSuccessStatusCode)
                    {
                        result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch
            {
                return result;
            }

            return result;
        }
    }
}
