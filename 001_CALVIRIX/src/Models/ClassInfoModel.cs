namespace CALVIRIX.Models
{
    /// <summary>
    /// A class a lecturer teaches: the building (campus) code, the room and the start and end times.
    /// </summary>
    public class ClassInfoModel
    {
        public string BLDG_CD { get; set; }
        public string ROOM { get; set; }
        public string GIOVAO { get; set; }
        public string GIORA { get; set; }
    }
}
