namespace CALVIRIX.Models
{
    /// <summary>
    /// A dynamic notification of the user: the URL whose answer fills it ({OPRID} stands for the
    /// user) and the template that shows it.
    /// </summary>
    public class MyNotifyModel
    {
        public int Id { get; set; }
        public string DynamicUrl { get; set; }
        public int IdTemplate { get; set; }
    }
}
