using System;

namespace CALVIRIX.Models
{
    public class FoodRegisterModel
    {
        public DateTime DateReg { get; set; }
        public string UserName { get; set; }
        public string Hash { get; set; }
        public string Campus { get; set; }
    }
}
