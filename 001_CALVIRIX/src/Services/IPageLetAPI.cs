using CALVIRIX.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CALVIRIX.Services
{
    /// <summary>
    /// The policy documents of a user type; the key is "USER$$$$$$CODE$$$$$$TYPE", TYPE "SV" for
    /// students and "GV" for staff.
    /// </summary>
    public interface IPageLetAPI
    {
        [Get("/PageLet/{key}")]
        Task<List<ThongbaoModel>> GetListAsync(string key);
    }
}
