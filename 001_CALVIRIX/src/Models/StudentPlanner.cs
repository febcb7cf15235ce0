using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A student's planner: each term with its planned courses; the term with no code holds the
    /// courses not yet placed in a term.
    /// </summary>
    public class StudentPlanner
    {
        public List<Term> Term { get; set; }
    }
}
