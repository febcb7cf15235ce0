using System.Collections.Generic;
using System.Linq;

namespace CALVIRIX.Models
{
    /// <summary>
    /// The five stars of a rating, from 1 to 5.
    /// </summary>
    public class RateBindingModel
    {
        public IEnumerable<Star> Stars { get; } = Enumerable.Range(1, 5).Select(i => new Star { Index = i }).ToList();
    }
}
