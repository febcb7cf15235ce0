using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A class a lecturer teaches: the building (campus) code, the room and the start and end times;
    /// in the class roster, its term, subject, class number, how many enrolled and those students.
    /// </summary>
    public class ClassInfoModel
    {
        public string BLDG_CD { get; set; }
        public string ROOM { get; set; }
        public string GIOVAO { get; set; }
        public string GIORA { get; set; }
        public string STRM { get; set; }
        public string SUBJECT { get; set; }
        public string CLASS_NBR { get; set; }
        public string ENROL_NBR { get; set; }
        public List<StudentInfoModel> STUDENT_INFO_L { get; set; }
    }
}
