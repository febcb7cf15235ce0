/*
 * Holds a term's Strm, description and course list, and builds a numbered course listing and a
 * summed credit total from that list.
 */
using System.Collections.Generic;
using System.Text;


namespace CALVIRIX.Models
{
    public class Term
    {
        public string Strm { get; set; }
        public string Description { get; set; }

        public List<Course> CourseList { get; set; }
        public Term()
        {
            Strm = string.Empty;
            Description = string.Empty;

            CourseList = new List<Course>();
        }

        /// <summary>
        /// Numbering starts at 1, with one course per line. A null entry still gets its number,
        /// with nothing after it.
        /// </summary>
        public string CourseListString()
        {
            var sb = new StringBuilder();

            for (int i = 0; i < CourseList.Count; i++)
            {
                sb.AppendLine((i + 1).ToString() + ". " + CourseList[i]?.ToString());
            }

            return sb.ToString();
        }
        /// <summary>
        /// Adds each course's UnitTaken parsed as an integer, so "3" and "4" give "7". An empty
        /// list gives "0", and a non-numeric value makes int.Parse throw.
        /// </summary>
        public string TotalCredit()
        {
            int total = 0;

            for (int i = 0; i < CourseList.Count; i++)
            {
                total += int.Parse(CourseList[i].UnitTaken);
            }

            return total.ToString();
        }
    }
}
