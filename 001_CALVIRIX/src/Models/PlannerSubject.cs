namespace CALVIRIX.Models
{
    /// <summary>
    /// A course of the catalogue, as the planner lists it to be added.
    /// </summary>
    public class PlannerSubject
    {
        public string CourseId { get; set; }
        public string CourseCode { get; set; }
        public string Title { get; set; }
    }
}
