namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A kind of incident and the department (three-letter prefix of its DeptID) that handles it.
    /// Checked marks it on a new request; IsDone tells that its department finished it.
    /// </summary>
    public class SP_IncidentModel
    {
        public int Id { get; set; }
        public string DeptID { get; set; }
        public string Name { get; set; }
        public string Display { get; set; }
        public bool Checked { get; set; }
        public bool IsDone { get; set; }
    }
}
