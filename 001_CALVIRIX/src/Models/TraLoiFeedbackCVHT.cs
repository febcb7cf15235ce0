/*
 * Holds an answer set keyed by OPRID, ADVISOR_ID and PERIOD_ID, with two separate lists of
 * question ID and answer level pairs.
 */
using System.Collections.Generic;

namespace CALVIRIX.Models
{
    public class TraLoiFeedbackCVHT
    {
        public string OPRID { get; set; }
        public string CODE { get; set; }
        public string CALVIRIX_HOANTAT { get; set; }
        public string ADVISOR_ID { get; set; }
        public string PERIOD_ID { get; set; }
        /// <summary>
        /// Both lists are public fields, not properties, and stay null until assigned.
        /// </summary>
        public List<ChiTietTraloiCVHT> lsChiTiet;
        public List<ChiTietTraloiCVHT> lsChiTietOpen;
    }
    public class ChiTietTraloiCVHT
    {
        public string CALVIRIX_Q_ID { get; set; }
        public string CALVIRIX_FB_ANS_LEVEL { get; set; }
  
    }
}
