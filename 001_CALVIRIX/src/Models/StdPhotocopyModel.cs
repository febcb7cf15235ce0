namespace CALVIRIX.Models
{
    /// <summary>
    /// One movement of the student's photocopy account: a top-up (positive) or the copies made on
    /// that day (negative).
    /// </summary>
    public class StdPhotocopyModel
    {
        public string DateUsed { get; set; }
        public long Amount { get; set; }
        public string AmountStr => Amount.ToString("+#,##0;-#,##0;0");
    }
}
