namespace CALVIRIX.Models
{
    /// <summary>
    /// The student's advisor survey: the open period (null when none is open) and whether the
    /// student has finished it ("Y") or not ("N").
    /// </summary>
    public class InformationFeedbackCVHT
    {
        public string PERIOD_ID { get; set; }
        public string CALVIRIX_HOANTAT { get; set; }
    }
}
