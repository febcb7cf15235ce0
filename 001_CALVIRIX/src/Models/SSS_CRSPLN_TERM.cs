using System.Collections.Generic;

namespace CALVIRIX.Models
{
    public class SSS_CRSPLN_TERM
    {
        public List<SSS_CRSPLN_ITEM> List_SSS_CRSPLN_ITEM;
    }
}
