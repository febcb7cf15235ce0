/*
 * Drives a Xamarin.Forms page where an employee punches in or out. The constructor starts a chain:
 * GetInfo fills the employee labels and the two mode strings, then calls GetTimeIn when
 * CALVIRIX_TIMES is "2" or GetTimeIn4 otherwise, and only that first load goes on to CheckIp.
 * CheckIp finds the device's IPv4 address and asks the server for a building code. The switch
 * chooses the direction, and the button posts a punch and reloads the times. The page keeps shared
 * flags: flagInsertIN/OUT block repeat punches, and flagCheckIp/flagCompletedCheckIp gate the
 * button after the network check.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpTimeKeepingPage : ContentPage
    {
        /// <summary>
        /// Sent both to the validity check in CheckIp and with every punch.
        /// </summary>
        const string CALVIRIX_IP = "203.0.113.10";
        string bldgCd;
        /// <summary>
        /// Both loaders reset this to "0.0", and it is posted as the work-hour value.
        /// </summary>
        public string TotalHours;
        string IP_ADDRESS;
        /// <summary>
        /// "2" selects GetTimeIn. Any other value, including null when GetInfo failed, selects
        /// GetTimeIn4.
        /// </summary>
        public string CALVIRIX_TIMES;
        /// <summary>
        /// Only the exact value "N" clears the insert flags or locks the switch. Null or any other
        /// value leaves repeat punches allowed.
        /// </summary>
        public string ALLOW_MUL_TIMES;
        /// <summary>
        /// The constructor sets both insert flags to true, and the loaders can only clear them, so
        /// once cleared a direction stays blocked for the life of the page.
        /// </summary>
        bool flagInsertIN;
        bool flagInsertOUT;
        /// <summary>
        /// Set once the server has answered the network check, or has reported punching as closed.
        /// </summary>
        bool flagCompletedCheckIp;
        /// <summary>
        /// True only when the server reply gave a non-blank building code. Every button-enable path
        /// in the toggle handler requires it.
        /// </summary>
        bool flagCheckIp;
        public string BLDG_CD
        {
            get { return bldgCd; }
            set
            {
                // The static Equals treats two nulls as equal, so change notification fires only
                // on a real change.
                if (Equals(bldgCd, value))
                    return;

                bldgCd = value;
                OnPropertyChanged(nameof(BLDG_CD));
            }
        }
        /// <summary>
        /// Both directions may be punched until today's times say otherwise; the first load reads
        /// the employee, today's times and the network, in that order.
        /// </summary>
        public EmpTimeKeepingPage()
        {
            InitializeComponent();
            flagInsertIN = true;
            flagInsertOUT = true;
            GetInfo();
        }

        /// <summary>
        /// If BindingContext is not that view model, the as-cast yields null and the call throws a
        /// NullReferenceException.
        /// </summary>
        async Task GotoHistory()
        {
            await (this.BindingContext as ViewModels.EmpTimeKeepingPageViewModel)._nav.NavigateAsync("EmpTimeKeepingHistoryPage");
        }

        /// <summary>
        /// Reads today's in/out times for the two-times mode and sets the labels, total and button.
        /// An "FormLoad" call also flips the switch and runs CheckIp. A reply holding only the
        /// separator splits to zero elements, so arrData[0] throws and the catch blanks the total.
        /// </summary>
        async void GetTimeIn(string Optflag = "FormLoad")
        {
            try
            {
                // Runs before the first await, so it takes effect at once when the method is
                // called without being awaited.
                btnSubmit.Text = AppResources.CheckIn;
                var http = new HttpClient();
                var urltoken = new Uri(Constant.Path.WS_CHAMCONG_TIMEIN + Settings.UserName + "$$CALVIRIX$$" + Settings.Code);
                var response = await http.GetAsync(urltoken);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<string>(result);
                    // The service returns a JSON string with the in and out times joined by
                    // "$$CALVIRIX$$". Empty entries are removed, so a response with no out time
                    // gives one element.
                    string[] arrData = data.Split(new string[] { "$$CALVIRIX$$" }, StringSplitOptions.RemoveEmptyEntries);

                    DateTime dateIn = DateTime.Parse(arrData[0]);
                    TotalHours = "0.0";

                    // An in-time at or before the cutoff date in the code counts as no punch yet.
                    if (dateIn > new DateTime(2020, 1, 1))
                    {
                        // When repeats are not allowed, one recorded in-time blocks another
                        // in-punch.
                        if (ALLOW_MUL_TIMES == "N")
                            flagInsertIN = false;

                        LBL_TOTAL.Text = dateIn.ToString("HH:mm") + " - " + DateTime.Now.ToString("HH:mm");

                    }
                    else
                    {
                        LBL_TOTAL.Text = "  ..  - " + DateTime.Now.ToString("HH:mm");
                    }

                    // Only the first load moves the switch to the out direction. Later refreshes
                    // keep the user's choice. Changing IsToggled raises the Toggled event, which
                    // runs OnOffSwitch_Toggled.
                    if (Optflag == "FormLoad")
                    {
                        if (dateIn > new DateTime(2020, 1, 1))
                        {
                            OnOffSwitch.IsToggled = false;
                            btnSubmit.Text = OnOffLabel.Text;
                            btnSubmit.BackgroundColor = Color.FromHex("#ef7c00");
                        }
                        else
                        {
                            LBL_TOTAL.Text = "";
                        }
                    }

                    if (dateIn > new DateTime(2020, 1, 1))
                    {
                        LBL_LOG_IN.Text = "Y";
                    }

                    // A second element means an out-time exists, so the total shows in–out instead
                    // of in–now. With only an in-time, the total shows in–now.
                    if (arrData.Length == 2)
                    {
                        if (ALLOW_MUL_TIMES == "N")
                            flagInsertOUT = false;

                        LBL_LOG_OUT.Text = "Y";
                        DateTime dateOut = DateTime.Parse(arrData[1]);
                        LBL_TOTAL.Text = dateIn.ToString("HH:mm") + " - " + dateOut.ToString("HH:mm");
                    }
                }

                // The button follows the flag of the direction the switch currently shows.
                if (OnOffSwitch.IsToggled)
                    btnSubmit.IsEnabled = flagInsertIN;
                else
                    btnSubmit.IsEnabled = flagInsertOUT;
            }
            catch (Exception)
            {
                // Any failure (network, parse, or a missing element) blanks the total and leaves
                // the flags and button as they were.
                LBL_TOTAL.Text = "";
            }

            // Sits outside the try, so the network check still starts when loading failed.
            if (Optflag == "FormLoad")
                CheckIp();
        }

        /// <summary>
        /// The four-times variant. Each part carries a count after "_", as in "time_count". When
        /// ALLOW_MUL_TIMES is "N", a count of 2 blocks that direction and a count of 1 leaves it
        /// open. A part without "_count" throws on index [1], which the catch turns into a blank
        /// total.
        /// </summary>
        async void GetTimeIn4(string Optflag = "FormLoad")
        {
            try
            {
                var http = new HttpClient();
                var urltoken = new Uri(Constant.Path.WS_CHAMCONG_TIMEIN4 + Settings.UserName + "$$CALVIRIX$$" + Settings.Code);
                var response = await http.GetAsync(urltoken);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    var data = JsonConvert.DeserializeObject<string>(result);
                    string[] arrData = data.Split(new string[] { "$$CALVIRIX$$" }, StringSplitOptions.RemoveEmptyEntries);

                    string[] arrIn = arrData[0].Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                    DateTime dateIn = DateTime.Parse(arrIn[0]);
                    TotalHours = "0.0";

                    if (dateIn > new DateTime(2020, 1, 1))
                    {
                        if (ALLOW_MUL_TIMES == "N" && int.Parse(arrIn[1]) >= 2)
                            flagInsertIN = false;

                        LBL_TOTAL.Text = dateIn.ToString("HH:mm") + " - " + DateTime.Now.ToString("HH:mm");

                    }
                    else
                    {
                        LBL_TOTAL.Text = "  ..  - " + DateTime.Now.ToString("HH:mm");
                    }

                    // Unlike GetTimeIn, the first load here only flips the switch and leaves the
                    // button text and colour alone.
                    if (Optflag == "FormLoad")
                    {
                        if (dateIn > new DateTime(2020, 1, 1))
                        {
                            OnOffSwitch.IsToggled = false;
                        }
                        else
                        {
                            LBL_TOTAL.Text = "";
                        }
                    }

                    if (dateIn > new DateTime(2020, 1, 1))
                    {
                        LBL_LOG_IN.Text = "Y";
                    }

                    if (arrData.Length == 2)
                    {
                        string[] arrOut = arrData[1].Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        if (ALLOW_MUL_TIMES == "N" && int.Parse(arrOut[1]) >= 2)
                            flagInsertOUT = false;

                        LBL_LOG_OUT.Text = "Y";
                        DateTime dateOut = DateTime.Parse(arrOut[0]);
                        LBL_TOTAL.Text = dateIn.ToString("HH:mm") + " - " + dateOut.ToString("HH:mm");
                    }
                }

                if (OnOffSwitch.IsToggled)
                    btnSubmit.IsEnabled = flagInsertIN;
                else
                    btnSubmit.IsEnabled = flagInsertOUT;
            }
            catch
            {
                LBL_TOTAL.Text = "";
            }

            if (Optflag == "FormLoad")
                CheckIp();
        }

        /// <summary>
        /// Takes the first IPv4 unicast address on an interface that looks like Wi-Fi or Ethernet.
        /// It then either reports a failure or asks the server whether punching is open and which
        /// building applies. The string "null" marks that no address was found.
        /// </summary>
        async void CheckIp()
        {
            try
            {
                string ipAddress = "null";
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                        networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        networkInterface.Name.StartsWith("wlan") ||
                        networkInterface.Name.StartsWith("eth"))
                    {
                        foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ipAddress = ip.Address.ToString();
                                break;
                            }
                        }
                    }
                    // The outer scan stops at the first interface that yielded an address.
                    if (ipAddress != "null")
                    {
                        IP_ADDRESS = ipAddress;
                        break;
                    }
                }

                // IP_ADDRESS is logged as it stands, so it is still unset when no address was
                // found.
                LogDb.Instance.Information("EmpTimeKeepingPage", "Clicked::INOUT-CALVIRIX_INOUT::IP--" + IP_ADDRESS);

                // Anything that is not four dot-separated parts goes down the failure path,
                // including the "null" marker (one part). The flags stay false, so the button
                // stays disabled while the switch keeps working.
                if (!(ipAddress.Split(new string[] { "." }, StringSplitOptions.None).Length == 4))
                {
                    var logHttp = new HttpClient();
                    var logUrl = new Uri(Constant.Path.WS_LOGIPFAIL + Settings.UserName + "$$$$$$" + Settings.Code + "$$$$$$" + ipAddress);
                    var logResponse = await logHttp.GetAsync(logUrl);
                    result.Text = AppResources.Wifi_Internal;
                }
                else
                {

                    var http = new HttpClient();
                    // Sends the user, code, fixed address and device address, separated by
                    // "$$$$$$".
                    var url = new Uri(Constant.Path.WS_CHECKVALID_CHAMCONG + Settings.UserName + "$$$$$$" + Settings.Code + "$$$$$$" + CALVIRIX_IP + "$$$$$$" + ipAddress);
                    var response = await http.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var reply = await response.Content.ReadAsStringAsync();


                        // "Close" disables both the button and the switch. Nothing in this page
                        // enables them again.
                        if (reply.Replace("\"", "") == "Close")
                        {
                            result.Text = AppResources.TimeKeeping_Closed;
                            flagCompletedCheckIp = true;
                            btnSubmit.IsEnabled = false;
                            OnOffSwitch.IsEnabled = false;
                        }
                        else
                        {
                            // Any other reply with its quotes removed is taken as the building
                            // code.
                            BLDG_CD = reply.Replace("\"", "");

                            if (BLDG_CD.Trim().Length > 0)
                            {
                                if (OnOffSwitch.IsToggled)
                                    btnSubmit.IsEnabled = flagInsertIN;
                                else
                                    btnSubmit.IsEnabled = flagInsertOUT;

                                flagCheckIp = true;
                            }
                            else
                            {
                                // A quoted empty reply such as "" shows the Wi-Fi message. An
                                // unquoted empty reply only disables the button.
                                if (reply.StartsWith("\""))
                                {
                                    result.Text = AppResources.Wifi_Internal;
                                }

                                btnSubmit.IsEnabled = false;
                            }
                        }
                    }

                    // Set whatever the status code was, so a failed check makes the toggle handler
                    // return early from then on.
                    flagCompletedCheckIp = true;
                }
            }
            catch (Exception)
            {
                // On an exception only the message changes, and both network flags stay false.
                result.Text = AppResources.Wifi_Internal;
            }
        }

        void CheckIpSubmit()
        {
            try
            {
                string ipAddress = "null";
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                        networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        networkInterface.Name.StartsWith("wlan") ||
                        networkInterface.Name.StartsWith("eth"))
                    {
                        foreach (UnicastIPAddressInformation ip in networkInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ipAddress = ip.Address.ToString();
                                break;
                            }
                        }
                    }
                    if (ipAddress != "null")
                    {
                        IP_ADDRESS = ipAddress;
                        break;
                    }
                }

                if (!(ipAddress.Split(new string[] { "." }, StringSplitOptions.None).Length == 4))
                {
                    IP_ADDRESS = "0.0.0.0";
                }
            }
            catch
            {
                IP_ADDRESS = "0.0.0.0";
            }
        }

        /// <summary>
        /// All quotes are stripped and the reply is split on "$$$$$$" into, in order: id, name,
        /// department, times mode and multi-punch flag. With only four fields, index 4 throws after
        /// the first four are set, so ALLOW_MUL_TIMES stays null and repeats stay allowed.
        /// </summary>
        async void GetInfo()
        {
            try
            {
                var http = new HttpClient();
                var url = new Uri(Constant.Path.WS_PERSONALDATA_CHAMCONG + Settings.UserName + "$$$$$$" + Settings.Code);
                var response = await http.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();

                    string[] info = result.Replace("\"", "")?.Split(new string[] { "$$$$$$" }, StringSplitOptions.RemoveEmptyEntries);

                    LBL_EMPLID.Text = info[0].ToString();
                    LBL_NAME.Text = info[1].ToString();
                    LBL_DEPT.Text = info[2].ToString();
                    CALVIRIX_TIMES = info[3].ToString();
                    ALLOW_MUL_TIMES = info[4].ToString();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }

            // This runs even if loading failed. An unset CALVIRIX_TIMES falls through to the
            // four-times variant.
            if (CALVIRIX_TIMES == "2")
                GetTimeIn("FormLoad");
            else
                GetTimeIn4("FormLoad");
        }

        /// <summary>
        /// Posts the punch of the switch's direction from this device, then reloads today's times.
        /// </summary>
        async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // Disabled first to stop double taps. The reload below enables it again from the flags
            // unless the reload throws.
            btnSubmit.IsEnabled = false;
            CheckIpSubmit();
            // The direction is "I" when the switch is on and "O" when it is off.
            var punch = new TimeKeepingModel
            {
                ID = LBL_EMPLID.Text,
                BLDG_CD = BLDG_CD,
                CALVIRIX_IP = CALVIRIX_IP,
                CALVIRIX_SUBIP = IP_ADDRESS,
                CALVIRIX_ATTENDANCE_TIME = DateTime.Now,
                CALVIRIX_INOUT = OnOffSwitch.IsToggled ? "I" : "O",
                CALVIRIX_WORKHOUR = TotalHours
            };
            try
            {
                var http = new HttpClient();
                var content = new StringContent(JsonConvert.SerializeObject(punch), Encoding.UTF8, "application/json");
                var response = await http.PostAsync(new Uri(Constant.Path.WS_CHAMCONG_INSERT + Settings.UserName + "$$$$$$" + Settings.Code), content);
                var answer = await response.Content.ReadAsStringAsync();
                // Success needs both a success status and a body containing "true". Anything else
                // shows the failure text.
                result.Text = response.IsSuccessStatusCode && answer.Contains("true") ? AppResources.Success : AppResources.Failed;
            }
            catch (Exception)
            {
                result.Text = AppResources.Failed;
            }

            // Reloads without "FormLoad", so the switch is not flipped and no network check runs.
            if (CALVIRIX_TIMES == "2")
                GetTimeIn("");
            else
                GetTimeIn4("");
            // The loader has already set the text to CheckIn before its first await, so this line
            // overrides it to match the switch.
            btnSubmit.Text = OnOffSwitch.IsToggled ? AppResources.CheckIn : AppResources.CheckOut;
        }

        async void OnOffSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // In two-times mode with repeats off, once both labels end in "Y" the switch is
            // disabled for good.
            if (ALLOW_MUL_TIMES == "N" && CALVIRIX_TIMES == "2" &&
                LBL_LOG_IN.Text.Substring(LBL_LOG_IN.Text.Length - 1, 1) == "Y" &&
                LBL_LOG_OUT.Text.Substring(LBL_LOG_OUT.Text.Length - 1, 1) == "Y")
            {
                OnOffSwitch.IsEnabled = false;
                return;
            }

            // Once the server check has finished without a building code, toggling changes
            // nothing.
            if (flagCompletedCheckIp && !flagCheckIp)
                return;

            result.Text = "";

            // Switch on means check in. The total is blanked because no pair is being shown.
            if (((Switch)sender).IsToggled)
            {
                OnOffLabel.Text = AppResources.CheckIn;
                LBL_TOTAL.Text = "";
                btnSubmit.IsEnabled = flagInsertIN && flagCheckIp;
            }
            else
            {
                OnOffLabel.Text = AppResources.CheckOut;

                // The out direction reloads the times so the total shows in–now.
                if (CALVIRIX_TIMES == "2")
                    GetTimeIn("");
                else
                    GetTimeIn4("");

                // The loader is not awaited, so its own enable setting replaces this value once
                // its request returns.
                btnSubmit.IsEnabled = flagInsertOUT && flagCheckIp;
            }

            btnSubmit.Text = OnOffLabel.Text;

            // The colour follows the direction: one colour for check-in and another for check-out.
            if (btnSubmit.Text == AppResources.CheckIn)
                btnSubmit.BackgroundColor = Color.FromHex("#1c76d2");
            else
                btnSubmit.BackgroundColor = Color.FromHex("#ef7c00");
        }
    }
}
