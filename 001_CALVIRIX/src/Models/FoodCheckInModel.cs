namespace CALVIRIX.Models
{
    public class FoodCheckInModel
    {
        public string CampusCheckIn { get; set; }
        public string CheckInBy { get; set; }
        public string UserName { get; set; }
        public string Hash { get; set; }
    }
}
