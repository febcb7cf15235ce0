/*
 * Carries seven string properties for one item, including the STICKY and FILETYPE values, with no
 * defaults, so each one is null until it is set.
 */
namespace CALVIRIX.Models
{
    public class ThongbaoModel
    {
       
            public string JOURNAL_ID { get; set; }
            public string JOURNAL_NUM_ASSIGN { get; set; }
            public string CALVIRIX_TITLE { get; set; }
            public string CALVIRIX_ATTACHFILE { get; set; }
            public string CALVIRIX_FILETYPE { get; set; }
            public string CALVIRIX_STICKY { get; set; }
            public string CALVIRIX_LINK { get; set; }

    }
}
