namespace CALVIRIX.Models
{
    /// <summary>
    /// What the home page hands to the notification popup.
    /// </summary>
    public class NotifyPara
    {
        public string Dynamic { get; set; }
        public string IdTemplate { get; set; }
    }
}
