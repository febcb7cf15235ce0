using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// One user's lunch registration for one day, as the canteen service answers it. Status is
    /// "checkin" once the user is checked in; IsCancel is "1" for a cancelled registration;
    /// RatePoint is "1" to "5" once rated, else empty.
    /// </summary>
    public class FoodRegisterResponseModel
    {
        public string UserName { get; set; }
        public string Campus { get; set; }
        public string Status { get; set; }
        public DateTime DateReg { get; set; }
        public string DateRegString { get; set; }
        public string RatePoint { get; set; }
        public string IsCancel { get; set; }
        public bool IsCheckIn { get; set; }
        public bool IsShowIconCancel { get; set; }
    }
}
