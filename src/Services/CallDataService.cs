/*
 * Fetches this machine's location and code list from an HTTP server, and posts requests to start
 * or end a call for a code. RefreshAsync sets State, Location, Codes and the error texts, then
 * raises DataUpdated once whatever the outcome, so a listener re-reads these properties after each
 * refresh. A 404 answer and any thrown failure set the error state without touching Location or
 * Codes. The call methods report their outcome as a bool and never throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CyteDex.Desktop.Models;

namespace CyteDex.Desktop.Services
{
    /// <summary>
    /// Loads this computer's location and codes from the call server and starts or ends calls.
    /// </summary>
    public class CallDataService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// The machine name goes into both the desktop path and each call body, and it is how the
        /// server tells computers apart.
        /// </summary>
        private readonly string _computerName = Environment.MachineName;

        public event Action? DataUpdated;

        public DataState State { get; private set; } = DataState.Loading;
        public string ErrorTitle { get; private set; } = "";
        public string ErrorMessage { get; private set; } = "";
        public LocationModel? Location { get; private set; }
        public List<CodeModel> Codes { get; private set; } = new();
        /// <summary>
        /// Becomes true after the first good load and stays true, since no path sets Location back
        /// to null.
        /// </summary>
        public bool HasData => Location != null;

        /// <summary>
        /// Reads the base address from appsettings.json beside the executable; a missing file or
        /// ApiBaseUrl key throws here, before any request is made.
        /// </summary>
        public CallDataService() : this(new HttpClient { BaseAddress = new Uri(ReadApiBaseUrl()) }) { }

        public CallDataService(HttpClient http)
        {
            _http = http;
        }

        private static string ReadApiBaseUrl()
        {
            using var settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
            return settings.RootElement.GetProperty("ApiBaseUrl").GetString()!;
        }

        public Task InitializeAsync() => RefreshAsync();

        /// <summary>
        /// A failed load keeps the data already loaded; the panel shows the error over it.
        /// </summary>
        public async Task RefreshAsync()
        {
            try
            {
                using var response = await _http.GetAsync($"api/desktop/{_computerName}");
                // The 404 case is checked before EnsureSuccessStatusCode so an unlisted computer
                // gets its own message rather than the generic connection error.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    SetError("Konum Bulunamadı", $"{_computerName} bilgisayarı hiçbir konuma tanımlı değil.\nLütfen sistem yöneticinize başvurun.");
                }
                else
                {
                    response.EnsureSuccessStatusCode();
                    // A "null" or malformed body throws here or on the next line and ends in the
                    // catch, which leaves the earlier data in place.
                    var desktop = (await response.Content.ReadFromJsonAsync<DesktopResponse>())!;
                    Location = new LocationModel { Name = desktop.Location.Name };
                    // Codes gets a new list rather than being changed in place, so a reference
                    // held to the old list keeps the old tiles.
                    Codes = desktop.Codes.Select(c => new CodeModel { Id = c.Id, Name = c.Name, IsActive = c.IsActive }).ToList();
                    State = DataState.Success;
                    // Clears any error text left by an earlier failed refresh.
                    ErrorTitle = ErrorMessage = "";
                }
            }
            catch (Exception)
            {
                SetError("Sunucuya Bağlanılamadı", "Çağrı sunucusuna ulaşılamadı.\nLütfen ağ bağlantınızı kontrol edip tekrar deneyin.");
            }
            // Raised after every refresh, on success and on both error paths.
            DataUpdated?.Invoke();
        }

        private void SetError(string title, string message)
        {
            State = DataState.Error;
            ErrorTitle = title;
            ErrorMessage = message;
        }

        public Task<bool> StartCallAsync(int codeId) => PostCallAsync("api/calls/start", codeId);

        public Task<bool> EndCallAsync(int codeId) => PostCallAsync("api/calls/end", codeId);

        private async Task<bool> PostCallAsync(string path, int codeId)
        {
            try
            {
                using var response = await _http.PostAsJsonAsync(path, new CallRequest(_computerName, codeId));
                // Only 200 counts as success; any other status, such as 409 Conflict, gives false.
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                // Network and other failures also give false, so callers cannot tell them apart
                // from a refused request.
                return false;
            }
        }

        // The answer is read into these records, not into the models, which carry WPF-typed members.
        private record DesktopResponse(LocationResponse Location, List<CodeResponse> Codes);
        private record LocationResponse(string Name);
        private record CodeResponse(int Id, string Name, bool IsActive);
        private record CallRequest(string ComputerName, int CodeId);
    }
}
