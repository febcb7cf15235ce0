namespace CALVIRIX.Models
{
    /// <summary>
    /// A building whose rooms can be booked.
    /// </summary>
    public class RoomLocation
    {
        public string BLDG_CD { get; set; }
        public string DESCR { get; set; }
    }
}
