namespace CALVIRIX.Models
{
    /// <summary>
    /// What a successful sign-in returns: the user, the session code and the raw role text.
    /// </summary>
    public class LoginModel
    {
        public string UserName { get; set; }
        public string Code { get; set; }
        public string Role { get; set; }
    }
}
