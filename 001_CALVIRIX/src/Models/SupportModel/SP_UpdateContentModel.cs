namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A supporter who took a ticket for their department, and how far they are ("done" when
    /// finished).
    /// </summary>
    public class SP_UpdateContentModel
    {
        public SupporterModel Supporter { get; set; }
        public string Status { get; set; }
        public string Display => Supporter?.Name;
        public bool IsDone => Status == "done";
    }
}
