using System.Collections.Generic;

namespace CALVIRIX.Models
{
    #region 5.1 Them moi

    /// <summary>
    /// Nested update payload: this object holds terms, and each term holds its planner items.
    /// </summary>
    public class Update__CompIntfc__SSS_MY_PLANNER
    {
        /// <summary>
        /// Public field with no initializer; it is null until the caller fills in the terms.
        /// </summary>
        public List<SSS_CRSPLN_TERM1> List_SSS_CRSPLN_TERM;
        public string EMPLID { get; set; }
        public string INSTITUTION { get; set; }
        public string ACAD_CAREER { get; set; }
        public string OPRID { get; set; }
        public string CODE { get; set; }
    }
    public class SSS_CRSPLN_TERM1
    {
        /// <summary>
        /// Also a field left null until set, so serializing an empty term sends a null item list.
        /// </summary>
        public List<SSS_CRSPLN_ITEM1> List_SSS_CRSPLN_ITEM;
    }
    /// <summary>
    /// Sequence numbers and the offer number are kept as strings, exactly as sent.
    /// </summary>
    public class SSS_CRSPLN_ITEM1
    {
        public string CRSE_ID { get; set; }
        public string SAA_PLNR_SEQ { get; set; }
        public string SAA_PLNR_CRSE_SEQ { get; set; }
        public string CRSE_OFFER_NBR { get; set; }
        public string LASTUPDOPRID { get; set; }
    }

    #endregion
}
