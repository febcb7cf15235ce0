namespace CALVIRIX.Models
{
    /// <summary>
    /// An extra of an event booking (poster, table, other) and the dates it is needed.
    /// </summary>
    public class List_Dacdiemphong
    {
        public string ROOM_CHRSTC_1 { get; set; }
        public string DATE_FROM_0 { get; set; }
        public string DATE_TO { get; set; }
        public string DESCR100_0 { get; set; }
        public string DESCR50 { get; set; }
    }
}
