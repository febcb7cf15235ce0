namespace CALVIRIX.Models
{
    /// <summary>
    /// The role flags, employee ID and display name read from the '#'-joined EmpRole answer.
    /// </summary>
    public class EmpRoleModel
    {
        public bool IsFaculty { get; set; }
        public bool IsDean { get; set; }
        public bool IsApproved { get; set; }
        public string EmpId { get; set; }
        public string Name { get; set; }
        public bool IsManageFood { get; set; }
        public bool IsConsumeFood { get; set; }
        public bool ViewReportSupport { get; set; }
    }
}
