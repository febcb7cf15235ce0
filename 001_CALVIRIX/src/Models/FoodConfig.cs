namespace CALVIRIX.Models
{
    /// <summary>
    /// A campus whose canteen serves lunch (Building: NVT, QT, TT or CZ). A registration can be
    /// changed until hour EditHour, EditDay + 1 days before its day.
    /// </summary>
    public class FoodConfig
    {
        public string Building { get; set; }
        public string Descr { get; set; }
        public int EditDay { get; set; }
        public int EditHour { get; set; }
    }
}
