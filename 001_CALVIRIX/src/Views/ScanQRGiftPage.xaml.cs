/*
 * Scans a QR code, reads its text as a gift, and posts a check-in for the signed-in user to a
 * server. It then shows a success panel with the code that comes back, or a fail panel.
 * Handle_OnScanResult screens the scanner results, ProcessGiftScan drives the UI around the
 * request, and InsertGift makes the HTTP call. InsertGift returns an empty string on any failure.
 * Settings supplies the user name, email, key and display name that these steps share.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    public partial class ScanQRGiftPage : ContentPage
    {
        private string Username => Settings.UserName;
        private string Code => Settings.Code;
        public ScanQRGiftPage()
        {
            InitializeComponent();

            // Both result panels start hidden, so neither shows until a gift has been processed.
            success.IsVisible = false;
            fail.IsVisible = false;
        }
        public void Handle_OnScanResult(ZXing.Result result)
        {
            try
            {
                // ZXing raises OnScanResult off the UI thread, so label and visibility updates
                // must be marshalled to the main thread. The outer try only covers queuing, so a
                // QR whose text is not a gift's JSON is caught inside the lambda.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // A result with empty text is dropped without being parsed.
                    if (string.IsNullOrEmpty(result.Text) == false)
                    {
                        GiftQRModel gift = null;
                        try
                        {
                            gift = JsonConvert.DeserializeObject<GiftQRModel>(result.Text);
                        }
                        catch (JsonException)
                        {
                            // Not a gift's QR: it is passed over and the scanner goes on.
                        }
                        // A QR whose text is the JSON literal null also gives a null gift and is
                        // skipped here.
                        if (gift != null)
                        {
                            await ProcessGiftScan(gift);
                        }
                    }
                });
            }
            catch
            {

            }


        }

        public async Task ProcessGiftScan(GiftQRModel gift)
        {
            fail.IsVisible = false;
            success.IsVisible = false;

            var secretKey = Settings.SerectKey;

            // The hash is built from the user's email and Settings.SerectKey, and it travels with
            // the check-in request.
            var hash = Util.GenerateHashKey(Settings.Email, secretKey);

            // Hiding and stopping the scanner before the request keeps it from firing further
            // results, so each page visit registers at most one gift.
            _scanView.IsVisible = false;
            _scanView.IsScanning = false;

            // Campus, type and target come from the QR code. Username fills both the creator and
            // the user fields of the request.
            var giftCode = await InsertGift(hash, gift.Campus, gift.Type, Username,gift.Target);

            LogDb.Instance.Information("ProcessGiftScan",Username+":"+ giftCode);

            // An empty code covers three cases: a failed request, a non-success status, or an
            // exception inside InsertGift.
            if (string.IsNullOrEmpty(giftCode) == false)
            {
                success.IsVisible = true;

                lbName.Text = Settings.Name;
                lbCode.Text = giftCode;
                lbDay.Text = DateTimeOffset.Now.ToString("dd-MM-yyyy HH:mm:ss");
            }
            else
            {
                fail.IsVisible = true;
            }

            txtResult.Text = "";

            // This makes the fail panel the exact inverse of the success panel, so only one of
            // them shows after the call.
            fail.IsVisible = !success.IsVisible;
        }
        async Task<string> InsertGift(string hash, string campus, string type, string createdBy,string target)
        {
            string result = string.Empty;
            try
            {
                HttpClient client = new HttpClient();
                var path = Constant.Path.GiftCheckin;
                Uri uri = new Uri(path);
                var checkIn = new GiftCheckInModel
                {
                    Campus = campus,
                    CreatedBy = createdBy,
                    UserName = Username,
                    Type = type,
                    CreatedFrom = "APP",
                    Target = target,
                    Hash = hash
                };

                var json = JsonConvert.SerializeObject(checkIn);

                // The content type is set to application/json explicitly on the header.
                var content = new StringContent(json);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON string literal: "ABC" in quotes becomes ABC. Any
                    // other body throws, the catch below handles it, and the result stays empty.
                    result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                }
            }
            catch
            {
                // Any exception returns the empty result, which ProcessGiftScan shows as a
                // failure.
                return result;
            }

            return result;

        }
    }
}
