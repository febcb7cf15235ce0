using System.Collections.Generic;
using System.Linq;

namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A new support ticket: where the incidents are, who reports them and which ones.
    /// </summary>
    public class SP_RequestModel
    {
        private static readonly string[] Campuses = { "NVT", "TT", "QT", "CZ" };

        public string Campus { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedFrom { get; set; }
        public string RoomNo { get; set; }
        public string TimeRange { get; set; }
        public string UserName { get; set; }
        public string Note { get; set; }
        public List<SP_IncidentModel> Issues { get; set; }

        /// <summary>True when Campus is one of the college's campus codes, in any case.</summary>
        public bool IsValidCampus => Campuses.Contains(Campus?.Trim().ToUpper());
    }
}
