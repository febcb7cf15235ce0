namespace CALVIRIX.Models
{
    /// <summary>
    /// A student of a class roster: ID, name, units taken, e-mail, programme and academic level.
    /// </summary>
    public class StudentInfoModel
    {
        public string EMPLID { get; set; }
        public string NAME { get; set; }
        public string UNT_TAKEN { get; set; }
        public string EMAIL_ADDR { get; set; }
        public string DESCRLONG { get; set; }
        public string ACADEMIC_LEVEL { get; set; }
    }
}
