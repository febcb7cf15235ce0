namespace CALVIRIX.Models
{
    /// <summary>
    /// One subject's grades in a term: the partial scores (';'-separated), the final grade on the
    /// 0-10 scale, and the term's grade point average (0-4), the same on every row of the term.
    /// </summary>
    public class GradeDetail
    {
        public string STRM { get; set; }
        public float AVG { get; set; }
        public string Subject { get; set; }
        public string Descr { get; set; }
        public string Descr1 { get; set; }
        public string Grade { get; set; }
    }
}
