using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A new reflection ticket: its category code, title, content and the uploaded pictures.
    /// </summary>
    public class PhanAnh
    {
        public string OPRID { get; set; }
        public string CALVIRIX_TITLE { get; set; }
        public string PHANANH_TYPE { get; set; }
        public string DESCRLONG { get; set; }
        public List<AttachFilePhanAnh> CALVIRIX_PHANANH_IMG { get; set; }
    }
}
