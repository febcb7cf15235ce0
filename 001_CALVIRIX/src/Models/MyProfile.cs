namespace CALVIRIX.Models
{
    /// <summary>
    /// The signed-in user, stored as JSON in Settings.Profile.
    /// </summary>
    public class MyProfile
    {
        public string UserName { get; set; }
        public bool IsStudent { get; set; }
        public EmpRoleModel Role { get; set; }
    }
}
