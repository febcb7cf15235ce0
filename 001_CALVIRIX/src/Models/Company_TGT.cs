namespace CALVIRIX.Models
{
    /// <summary>
    /// A company that takes interns of a type; the ID "Z-9999999999" stands for a company the
    /// student names.
    /// </summary>
    public class Company_TGT
    {
        public string ID { get; set; }
        public string COMPANY_NAME { get; set; }
    }
}
