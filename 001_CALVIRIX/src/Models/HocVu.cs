namespace CALVIRIX.Models
{
    /// <summary>
    /// A new academic-service request as it is posted: ID is "user$$$$$$code"; PRICE2 is the fee
    /// of one copy.
    /// </summary>
    public class HocVu
    {
        public string ID { get; set; }
        public string REQ_NBR { get; set; }
        public string CAMPUS { get; set; }
        public string REQ_CODE { get; set; }
        public string REQ_CONTENT { get; set; }
        public string NOTES { get; set; }
        public int QUANTITY { get; set; }
        public decimal PRICE2 { get; set; }
    }
}
