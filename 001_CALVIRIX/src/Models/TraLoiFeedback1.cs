/*
 * Holds one set of answers, made of identifying strings and a list of ChiTietTraLoi1 items that
 * each pair a question ID with an answer level.
 */
using System.Collections.Generic;

namespace CALVIRIX.Models
{
    public class TraLoiFeedback1
    {
        public string CALVIRIX_OPRID { get; set; }
        public string CALVIRIX_FB_TERM { get; set; }
        public string CALVIRIX_CLASS_NUMBER { get; set; }
        public string CALVIRIX_STUDENT_ID { get; set; }
        public string CALVIRIX_FACULTY_ID { get; set; }
        public string CALVIRIX_SUBJECT_ID { get; set; }
        public string CALVIRIX_PROPOSE { get; set; }
        /// <summary>
        /// This is a public field, not a property, and it stays null until assigned, so callers
        /// must create the list before adding items.
        /// </summary>
        public List<ChiTietTraLoi1> DanhSachChiTietTraLoi1;

    }
    public class ChiTietTraLoi1
    {
        public string CALVIRIX_Q_ID { get; set; }
        public string CALVIRIX_FB_ANS_LEVEL { get; set; }
    }
}
