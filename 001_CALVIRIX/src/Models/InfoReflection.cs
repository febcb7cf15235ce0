namespace CALVIRIX.Models
{
    /// <summary>
    /// A student's reflection ticket as the list shows it. REFLECTION_STATUS is "Đã trả lời"
    /// (answered) or "Chưa trả lời" (not answered); REFLECTION_STATUS_EXPIRE, for a ticket not
    /// answered, is "Đang xử lý" (within its deadline) or "Trễ hạn" (overdue). CALVIRIX_HAILONG is the
    /// author's rating of the answer, null until rated.
    /// </summary>
    public class InfoReflection
    {
        public string REQ_NUMBER { get; set; }
        public string OPRID { get; set; }
        public string NAME { get; set; }
        public string REFLECTION_TITLE { get; set; }
        public string REFLECTION_DATE { get; set; }
        public string REFLECTION_CATEGORY { get; set; }
        public string REFLECTION_CONTENT { get; set; }
        public string REFLECTION_STATUS { get; set; }
        public string REFLECTION_STATUS_EXPIRE { get; set; }
        public string REFLECTION_ANSWER { get; set; }
        public short? CALVIRIX_HAILONG { get; set; }
    }
}
