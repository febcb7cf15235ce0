/*
 * Drives a student attendance screen against web services whose request fields are joined into the
 * URL with a "$$$$$$" separator. On construction it fetches the student's ID and name and finds
 * the device's local IPv4 address, which the server maps to a building code. Once that code is
 * set, the Get button loads the current class, and Submit sends the user, class, Wi-Fi name, IP
 * and building together. BLDG_CD, IP_ADDRESS, strm and class_nbr are the state carried from one
 * step to the next, so the steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CALVIRIX.ViewModels;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;


namespace CALVIRIX.Views
{
    public partial class StdAttendancePage : ContentPage 
    {
        public string UserName { get { return CALVIRIX.Helpers.Settings.UserName; } }
        public string Code { get { return CALVIRIX.Helpers.Settings.Code; } }

        /// <summary>
        /// Set only in BtnSubmit_Clicked, just before the submit request is built.
        /// </summary>
        string WIFI_NAME;
        /// <summary>
        /// Stays null if no wired or wireless interface reports an IPv4 address, and the submit URL
        /// then has an empty field in that slot.
        /// </summary>
        string IP_ADDRESS;

        string _strm;
        public string strm
        {
            get { return _strm; }
            set
            {
                // The ordinal equality check skips PropertyChanged when the value is unchanged, so
                // bindings do not refresh needlessly; class_nbr and BLDG_CD work the same way.
                if (string.Equals(_strm, value, StringComparison.Ordinal))
                {
                    return;
                }

                _strm = value; 
                OnPropertyChanged("strm");
            }
        }

        string _classNbr;
        public string class_nbr
        {
            get { return _classNbr; }
            set
            {
                if (string.Equals(_classNbr, value, StringComparison.Ordinal))
                {
                    return;
                }

                _classNbr = value; 
                OnPropertyChanged("class_nbr");
            }
        }

        string _bldgCd;
        public string BLDG_CD
        {
            get { return _bldgCd; }
            set
            {
                if (string.Equals(_bldgCd, value, StringComparison.Ordinal))
                {
                    return;
                }

                _bldgCd = value; 
                OnPropertyChanged("BLDG_CD");
            }
        }

        /// <summary>
        /// Appends the employee ID and name to the labels' existing text. The reply is a quoted
        /// string that is split on the separator, e.g. "A1$$$$$$Jane" gives ["A1","Jane"]. A reply
        /// with fewer than two fields throws IndexOutOfRangeException, which the catch swallows,
        /// leaving the labels as they were.
        /// </summary>
        async void GetInfo()
        {
            try
            {
                HttpClient client = new HttpClient();
                var uri = new Uri(Path.WS_PERSONALDATA + UserName + "$$$$$$" + Code);

                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string userstring = await response.Content.ReadAsStringAsync();

                    // Strips JSON string quotes so the first and last fields do not keep a quote
                    // character.
                    userstring = userstring.Replace("\"", "");
                    var userlist = userstring?.Split(new string[] { "$$$$$$" }, StringSplitOptions.RemoveEmptyEntries);
                    LBL_EMPLID.Text = LBL_EMPLID.Text + " " + userlist[0].ToString();
                    LBL_NAME.Text = LBL_NAME.Text + " " + userlist[1].ToString();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }
        }


        async void CheckIp()
        {
            try
            {
                string publicIP = "203.0.113.10";

                // The literal text "null" is a sentinel meaning no address was found yet, and it
                // is compared as a string below.
                string localIP = "null";
                // Scans interfaces by type or by a "wlan"/"eth" name prefix and stops at the first
                // one that yields an IPv4 address. The inner break only leaves the address loop,
                // so the sentinel check after it ends the outer loop.
                foreach (var netInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (netInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                        netInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                        netInterface.Name.StartsWith("wlan") || netInterface.Name.StartsWith("eth"))
                    {
                        foreach (var addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                        {
                            if (addrInfo.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                localIP = addrInfo.Address.ToString();
                                break;
                            }
                        }
                    }
                    if (localIP != "null")
                    {
                        IP_ADDRESS = localIP;
                        break;
                    }
                }

                var ipsplit = localIP.Split(new string[] { "." }, StringSplitOptions.None);

                if (ipsplit.Length != 4)
                {
                    HttpClient logClient = new HttpClient();
                    var logUri = new Uri(Path.WS_LOGIPFAIL + UserName + "$$$$$$" + Code + "$$$$$$" + localIP);
                    var logResponse = await logClient.GetAsync(logUri);
                    result.Text = AppResources.AttendancePage_LoginWifi;
                }

                HttpClient client = new HttpClient();
                var uri = new Uri(Path.WS_CHECKIP + UserName + "$$$$$$" + Code + "$$$$$$" + publicIP + "$$$$$$" + localIP);


                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string userstring = await response.Content.ReadAsStringAsync();

                    // The trimmed reply is the building code. A non-empty code reveals Get; an
                    // empty one hides it.
                    BLDG_CD = userstring.Replace("\"", "");

                    if (BLDG_CD.Trim().Length > 0)
                    {
                        btnGet.IsVisible = true;
                        btnGet.IsEnabled = true;
                    }
                    else
                    {
                        btnGet.IsVisible = false;
                        // A reply that began with a quote but held nothing else, such as an empty
                        // JSON string, means the server matched no building, so the user is told
                        // to join the Wi-Fi.
                        if (userstring.StartsWith("\""))
                        {
                            result.Text = AppResources.AttendancePage_LoginWifi;
                        }
                    }

                }
            }
            catch
            {
                result.Text = AppResources.AttendancePage_LoginWifi;
            }
        }

        /// <summary>
        /// Reachable only after CheckIp has set BLDG_CD. Only the first returned class is used. Its
        /// term and class number are stored for BtnSubmit_Clicked, and Get is disabled so the same
        /// lookup is not repeated. An empty list reports that the building has no class right now.
        /// </summary>
        private async void BtnGet_Clicked(object sender, EventArgs e)
        {
            try
            {
                HttpClient client = new HttpClient();

                var uri = new Uri(Path.WS_CHECKATTEND + UserName + "$$$$$$" + Code + "$$$$$$" + BLDG_CD);

                var online = new List<AttendanceOnline>();

                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    online = JsonConvert.DeserializeObject<List<AttendanceOnline>>(await response.Content.ReadAsStringAsync());

                    if (online.Count > 0)
                    {
                        LBL_STRM.Text = AppResources.AttendancePage_Term + " " + online[0].STRM;
                        LBL_CLASS_NBR.Text = AppResources.AttendancePage_Class + " " + online[0].CLASS_NBR;
                        LBL_MEETING_DT.Text = AppResources.AttendancePage_Meeting_DT + " " + online[0].MEETING_DT;
                        LBL_MEETING_TIME.Text = AppResources.AttendancePage_Meeting_Time + " " + online[0].MEETING_TIME_START + " - " + online[0].MEETING_TIME_END;
                        btnSubmit.IsVisible = true;
                        btnSubmit.IsEnabled = true;
                        btnGet.IsEnabled = false;

                        strm = online[0].STRM;
                        class_nbr = online[0].CLASS_NBR;

                    }
                    else
                    {
                        result.Text = AppResources.AttendancePage_NoClass + " " + BLDG_CD;
                    }

                }
            }
            catch
            {
                result.Text = AppResources.AttendancePage_LoginWifi;
            }
        }


        private async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled at once so a second tap cannot send a duplicate submission while the
                // request is pending.
                btnSubmit.IsEnabled = false;

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                WIFI_NAME = "CALVIRIX_Students";

                // Field order matters to the server: user, code, term, class, Wi-Fi name, IP,
                // building.
                var stringUserId = UserName + "$$$$$$" + Code + "$$$$$$" + strm + "$$$$$$" + class_nbr + "$$$$$$" + WIFI_NAME + "$$$$$$" + IP_ADDRESS + "$$$$$$" + BLDG_CD;

                var content = new StringContent(JsonConvert.SerializeObject(new UserID { id = stringUserId }), Encoding.UTF8, "application/json");

                var uri = new Uri(Path.WS_SUBMITATTEND_WS_LOGDVCGET + stringUserId);


                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string userstring = await response.Content.ReadAsStringAsync();

                    userstring = userstring.Replace("\"", "");
                    // The raw reply is shown first. The exact-match checks below replace it with a
                    // localized resource only for the four known server texts, and any other text
                    // stays visible as sent.
                    result.Text = userstring;


                    if (userstring.Equals("Điểm danh thành công."))
                    {
                        result.Text = AppResources.AttendancePage_Success;
                    }
                    if (userstring.Equals("Điểm danh không thành công."))
                    {
                        result.Text = AppResources.AttendancePage_NoSuccess;
                    }
                    if (userstring.Equals("Điểm danh không hợp lệ."))
                    {
                        result.Text = AppResources.AttendancePage_Invalid;
                    }
                    if (userstring.Equals("Lỗi cập nhật điểm danh 1."))
                    {
                        result.Text = AppResources.AttendancePage_Error;
                    }

                    btnGet.IsEnabled = false;
                    // Get stays disabled after a result, except for replies starting with the
                    // prefix shared by the unsuccessful and invalid texts, which re-enable it so
                    // the student can try again.
                    if (userstring.StartsWith("Điểm danh không"))
                    {
                        btnGet.IsEnabled = true;
                    }
                }
            }
            catch
            {
                result.Text = AppResources.AttendancePage_NoSuccess;
                btnGet.IsEnabled = true;
            }
        }

        public StdAttendancePage()
        {
            InitializeComponent();


            // Binding to the page itself exposes strm, class_nbr, BLDG_CD and UserName to the
            // XAML.
            BindingContext = this;

            Page_Load();
        }

        /// <summary>
        /// GetInfo and CheckIp are started without awaiting, so they run at the same time and each
        /// updates its own controls when its reply arrives.
        /// </summary>
        async void Page_Load()
        {
            GetInfo();
            CheckIp();
        }
    }

}
