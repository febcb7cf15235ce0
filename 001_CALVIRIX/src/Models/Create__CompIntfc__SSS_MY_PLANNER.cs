using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// Term update payload: the planner items to move, each in its own term entry.
    /// </summary>
    public class Create__CompIntfc__SSS_MY_PLANNER
    {
        public List<SSS_CRSPLN_TERM> List_SSS_CRSPLN_TERM;
        public string INSTITUTION { get; set; }
        public string ACAD_CAREER { get; set; }
        public string OPRID { get; set; }
        public string CODE { get; set; }
    }
}
