/*
 * Defines tuition summary shapes whose amounts are all strings: a record per Emplid and Strm, the
 * same record with GhiChu added, a count-and-total model, and a per-MAKHOA group total.
 */
namespace CALVIRIX.Models
{
    public class TuitionFeeV2
    {
        public string Emplid { get; set; }
        public string Strm { get; set; }
        public string SoTienPhaiDong { get; set; }
        public string SoTienDaDong { get; set; }
        public string KetChuyenHoanTra { get; set; }
        public string SoTienConLai { get; set; }
    }

    /// <summary>
    /// Has the same members as TuitionFeeV2 plus GhiChu. The two classes share no base type, so
    /// code that takes one will not accept the other.
    /// </summary>
    public class TuitionFeeV3
    {
        public string Emplid { get; set; }
        public string Strm { get; set; }
        public string SoTienPhaiDong { get; set; }
        public string SoTienDaDong { get; set; }
        public string KetChuyenHoanTra { get; set; }
        public string SoTienConLai { get; set; }
        public string GhiChu { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties, unlike the other classes here, so anything that
    /// reads only properties skips these values.
    /// </summary>
    public class TuitionFeeAcadGroupNoFeeModel
    {
        public string TONGSVDK;
        public string TONGSVNOFEE;
        public string TONGTIEN;
    }
    public class TuitionFeeGroupModel
    {
        public string MAKHOA { get; set; }
        public string TENKHOA { get; set; }
        public string HOCKY { get; set; }
        public string TONGTIEN { get; set; }
        public string DADONG { get; set; }

    }
}
