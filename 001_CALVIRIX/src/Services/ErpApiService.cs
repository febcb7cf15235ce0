using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CALVIRIX.Services
{
    /// <summary>
    /// The college's ERP service: its event calendar.
    /// </summary>
    public class ErpApiService
    {
        private readonly HttpClient _client;
        private static readonly Lazy<ErpApiService> Lazy =
        new Lazy<ErpApiService>(() => new ErpApiService());

        public static ErpApiService Instance => Lazy.Value;

        public ErpApiService()
        {
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Add("Accept", "application/json");
        }

        /// <summary>
        /// The events that have not ended yet; null when the service fails.
        /// </summary>
        public async Task<IEnumerable<Event>> GetEvents()
        {
            var response = await _client.GetAsync(new Uri($"{Constant.WS_SERVER}erp/Events"));
            if (!response.IsSuccessStatusCode)
                return null;
            return JsonConvert.DeserializeObject<IEnumerable<Event>>(await response.Content.ReadAsStringAsync());
        }
    }
}
