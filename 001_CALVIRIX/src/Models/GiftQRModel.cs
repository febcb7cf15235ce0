namespace CALVIRIX.Models
{
    public class GiftQRModel
    {
        public string Campus { get; set; }
        public string Type { get; set; }
        public string Target { get; set; }
    }
}
