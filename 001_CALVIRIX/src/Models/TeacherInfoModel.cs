/*
 * Holds a teacher's ID, name and class list; the constructor sets both strings to empty and the
 * list to a new empty one, so a fresh instance has no nulls.
 */
using System.Collections.Generic;

namespace CALVIRIX.Models
{
    public class TeacherInfoModel
    {
        public string EMPLID_GV { get; set; }
        public string NAME_GV { get; set; }
        public List<ClassInfoModel> CLASS_INF { get; set; }

        public TeacherInfoModel()
        {
            this.EMPLID_GV = string.Empty;
            this.NAME_GV = string.Empty;
            this.CLASS_INF = new List<ClassInfoModel>();
        }

    }
}
