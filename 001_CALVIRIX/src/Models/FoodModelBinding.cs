using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// One day on a registration form: a choice of one campus, or None.
    /// </summary>
    public class FoodModelBinding
    {
        public DateTime DateReg { get; set; }
        public string UserName { get; set; }
        public bool None { get; set; }
        public bool NVT { get; set; }
        public bool QT { get; set; }
        public bool TT { get; set; }
        public bool CZ { get; set; }

        /// <summary>
        /// The campus chosen, or "" for None.
        /// </summary>
        public string CampusReg => NVT ? "NVT" : QT ? "QT" : TT ? "TT" : CZ ? "CZ" : "";

        public string DateRegString => DateReg.ToString("dd-MM-yyyy");
    }
}
