/*
 * Holds a room booking under the server's field names. Every single value is a string, including
 * the date, the start and end times, and TOTAL.
 */
namespace CALVIRIX.Models
{
    /// <summary>
    /// A room booking as posted to the server, with the event's extras.
    /// </summary>
    public class BookRoom
    {
        public string BLDG_CD { get; set; }
        public string CODE { get; set; }
        public string DATE_FROM { get; set; }
        public string DESCR100 { get; set; }
        public string CALVIRIX_DIENTHOAIDD { get; set; }
        public string CALVIRIX_ND_HOINGHI { get; set; }
        public string CALVIRIX_TEN_HOINGHI { get; set; }
        public string MEETING_TIME_START { get; set; }
        public string MEETING_TIME_END { get; set; }
        public string OPRID { get; set; }
        public string TOTAL { get; set; }
        public string CALVIRIX_OPT_XULY { get; set; }
        /// <summary>
        /// The chosen room's features travel with the booking as an array of List_Dacdiemphong
        /// items.
        /// </summary>
        public List_Dacdiemphong[] List_DacDiemPhong { get; set; }
    }
}
