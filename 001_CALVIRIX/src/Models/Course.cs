namespace CALVIRIX.Models
{
    /// <summary>
    /// A course in the planner, with its units and the sequence numbers that name it in the plan.
    /// </summary>
    public class Course
    {
        public string CourseId { get; set; }
        public string CourseCode { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string UnitTaken { get; set; }
        public string Saa_Plnr_Seq { get; set; }
        public string Saa_Plnr_Crse_Seq { get; set; }

        public override string ToString()
        {
            return CourseCode + " " + Title + " (" + UnitTaken + ")";
        }
    }
}
