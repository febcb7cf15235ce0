namespace CALVIRIX.Models
{
    /// <summary>
    /// An announcement to the user: its date as text, its title and its body in HTML.
    /// </summary>
    public class NotificationModel
    {
        public string CALVIRIX_NGAYTB { get; set; }
        public string CALVIRIX_TIEUDETB { get; set; }
        public string CALVIRIX_NOIDUNGTB { get; set; }
    }
}
