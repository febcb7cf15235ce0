namespace CALVIRIX.Models
{
    /// <summary>
    /// An absence name of an absence type.
    /// </summary>
    public class PinTake
    {
        public string PIN_NUM { get; set; }
        public string DESCR { get; set; }
    }
}
