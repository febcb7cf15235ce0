using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// The student's advisor and the advisor survey of the open period: its choice questions and
    /// its comment questions.
    /// </summary>
    public class AdvisorFB
    {
        public string ADVISOR_ID { get; set; }
        public string NAME_DISPLAY { get; set; }
        public string PERIOD_ID { get; set; }
        public List<AdvisorFBDetail> LsDetail { get; set; }
        public List<AdvisorFBDetailOpen> LsDetailOpen { get; set; }
    }
}
