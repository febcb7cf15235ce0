using System;

namespace CALVIRIX.Models
{
    public class FoodRateModel
    {
        public DateTime DateReg { get; set; }
        public string UserName { get; set; }
        public string Hash { get; set; }
        public string RatePoint { get; set; }
        public string RateNote { get; set; }
    }
}
