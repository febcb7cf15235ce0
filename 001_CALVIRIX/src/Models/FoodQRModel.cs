namespace CALVIRIX.Models
{
    public class FoodQRModel
    {
        public string Campus { get; set; }
    }
}
