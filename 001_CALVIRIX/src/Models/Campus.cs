namespace CALVIRIX.Models
{
    /// <summary>
    /// A campus of the college: its code (e.g. "CS2") and its name.
    /// </summary>
    public class Campus
    {
        public string CAMPUS { get; set; }
        public string DESCR { get; set; }
    }
}
