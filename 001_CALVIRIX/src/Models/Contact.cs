namespace CALVIRIX.Models
{
    /// <summary>
    /// One of the college's contacts on the contact page: an office or service and how to reach it.
    /// </summary>
    public class Contact
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
