namespace CALVIRIX.Models
{
    /// <summary>
    /// The advisor survey's title and greeting, in English and in Vietnamese.
    /// </summary>
    public class FeedbackQuestionCLPV
    {
        public string CALVIRIX_TIEUDE_EN { get; set; }
        public string CALVIRIX_LOICHAO_ENG { get; set; }
        public string CALVIRIX_TIEUDEKHAOSAT { get; set; }
        public string CALVIRIX_LOICHAO { get; set; }
    }
}
