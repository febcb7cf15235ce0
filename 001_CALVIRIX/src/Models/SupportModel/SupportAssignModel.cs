namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A supporter taking a ticket for their department, or marking their part of it done.
    /// </summary>
    public class SupportAssignModel
    {
        public int TicketId { get; set; }
        public string UserName { get; set; }
        public SupporterModel Supporter { get; set; }
    }
}
