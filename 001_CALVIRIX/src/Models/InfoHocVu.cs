using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// An academic-service request of the student's, as its history lists it: the date it was
    /// checked and the date it is due are empty until the office sets them.
    /// </summary>
    public class InfoHocVu
    {
        public string EMPLID { get; set; }
        public string REQ_NBR { get; set; }
        public string REQ_NAME { get; set; }
        public string STATUS { get; set; }
        public string CAMPUS { get; set; }
        public DateTime? NGAYKIEMTRA { get; set; }
        public DateTime? NGAYHENTRA { get; set; }

        public string NgayKiemTraString() => NGAYKIEMTRA?.ToString("dd/MM/yyyy") ?? "";

        public string NgayHenTraString() => NGAYHENTRA?.ToString("dd/MM/yyyy") ?? "";
    }
}
