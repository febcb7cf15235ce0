namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A staff member who handles support tickets for a department on a campus (building code).
    /// </summary>
    public class SupporterModel
    {
        public string CALVIRIX_OPRID { get; set; }
        public string Name { get; set; }
        public string DeptID { get; set; }
        public string CALVIRIX_BLDG_CD { get; set; }
    }
}
