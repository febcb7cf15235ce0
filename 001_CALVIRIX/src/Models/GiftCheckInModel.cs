namespace CALVIRIX.Models
{
    public class GiftCheckInModel
    {
        public string Campus { get; set; }
        public string CreatedBy { get; set; }
        public string UserName { get; set; }
        public string Type { get; set; }
        public string CreatedFrom { get; set; }
        public string Target { get; set; }
        public string Hash { get; set; }
    }
}
