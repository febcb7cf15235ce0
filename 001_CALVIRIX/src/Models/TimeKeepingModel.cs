/*
 * Holds one attendance record. Only CALVIRIX_ATTENDANCE_TIME is typed, as a DateTime that reads
 * DateTime.MinValue until set; every other member is a string that stays null until set.
 */
using System;

namespace CALVIRIX.Models
{
    public class TimeKeepingModel
    {
        public string ID { get; set; }
        public string BLDG_CD { get; set; }
        public string CALVIRIX_IP { get; set; }
        public string CALVIRIX_SUBIP { get; set; }
        public DateTime CALVIRIX_ATTENDANCE_TIME { get; set; }
        public string CALVIRIX_INOUT { get; set; }
        public string CALVIRIX_WORKHOUR { get; set; }
        public string CALVIRIX_GHICHU { get; set; }
    }
}
