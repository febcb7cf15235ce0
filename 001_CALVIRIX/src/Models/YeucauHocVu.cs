namespace CALVIRIX.Models
{
    /// <summary>
    /// A type of academic-service request: what the detail should say, its note and the fee of one
    /// copy.
    /// </summary>
    public class YeucauHocVu
    {
        public string REQ_CODE { get; set; }
        public string REQ_NAME { get; set; }
        public string REQ_CONTENT { get; set; }
        public string NOTES { get; set; }
        public decimal CALVIRIX_TOTAL_FEES { get; set; }
    }
}
