/*
 * Holds charges, payments and the amount left for one EMPLID and STRM, all as strings that callers
 * must parse before doing arithmetic.
 */
namespace CALVIRIX.Models
{
    public class TuitionFee
    {
        public string EMPLID { get; set; }
        public string STRM { get; set; }
        public string TOTAL_CHARGES { get; set; }
        public string TOTAL_PAYMENTS { get; set; }
        public string TOTAL_LEFT { get; set; }
    }
}
