namespace CALVIRIX.Models
{
    /// <summary>
    /// A student club: its id, type ("HT" academic, "NT" arts, "TT" sports), name and contacts.
    /// </summary>
    public class ClubModel
    {
        public string EXTRA_ACTIVITY { get; set; }
        public string EXTRA_ACTVTY_TYPE { get; set; }
        public string DESCR { get; set; }
        public string CALVIRIX_CHUNHIEM_CLB { get; set; }
        public string CALVIRIX_PHONE1 { get; set; }
        public string CALVIRIX_EMAIL { get; set; }
        public string CALVIRIX_FACEBOOK { get; set; }
        public string CALVIRIX_TENNGUOILH { get; set; }
        public string CALVIRIX_THANHTICHCLB { get; set; }
    }
}
