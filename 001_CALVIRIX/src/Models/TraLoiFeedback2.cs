/*
 * Has the same shape as TraLoiFeedback1, but adds two CALVIRIX_YKIENSV text fields in place of
 * CALVIRIX_PROPOSE and uses ChiTietTraLoi2 items for its question ID and answer level pairs.
 */
using System.Collections.Generic;

namespace CALVIRIX.Models
{
    public class TraLoiFeedback2
    {
        public string CALVIRIX_OPRID { get; set; }
        public string CALVIRIX_FB_TERM { get; set; }
        public string CALVIRIX_CLASS_NUMBER { get; set; }
        public string CALVIRIX_STUDENT_ID { get; set; }
        public string CALVIRIX_FACULTY_ID { get; set; }
        public string CALVIRIX_SUBJECT_ID { get; set; }
        public string CALVIRIX_YKIENSV_GV { get; set; }
        public string CALVIRIX_YKIENSV_MH { get; set; }
        /// <summary>
        /// Unlike the TraLoiFeedback1 list, this field starts as an empty list, so items can be
        /// added without a null check.
        /// </summary>
        public List<ChiTietTraLoi2> DanhSachChiTietTraLoi2 = new List<ChiTietTraLoi2>();

    }
    public class ChiTietTraLoi2
    {
        public string CALVIRIX_Q_ID { get; set; }
        public string CALVIRIX_FB_ANS_LEVEL { get; set; }
    }
}
