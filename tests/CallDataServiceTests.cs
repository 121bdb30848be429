/*
 * Drives CallDataService through a fake HTTP handler. Each test sets the server's answer or
 * failure, then checks the service's state, the request it sent and how often DataUpdated fired.
 * The load tests cover a good answer, a 404 for an unlisted machine, and failures after a good
 * load. The call tests check the posted path, the JSON body and the boolean result.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using CyteDex.Desktop.Models;
using CyteDex.Desktop.Services;
using Xunit;

namespace CyteDex.Desktop.Tests
{
    public class CallDataServiceTests
    {
        /// <summary>
        /// The keys are camel-case; ReadFromJsonAsync uses web defaults, which match names without
        /// regard to case, so they bind to the service's records.
        /// </summary>
        private const string DesktopJson =
            """{"location":{"name":"Acil Servis"},"codes":[{"id":1,"name":"Beyaz Kod","isActive":false},{"id":2,"name":"Mavi Kod","isActive":true}]}""";

        /// <summary>Answers each request through the given function and keeps the last request and its body.</summary>
        private sealed class FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
        {
            public HttpRequestMessage? LastRequest { get; private set; }
            public string? LastBody { get; private set; }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                LastRequest = request;
                // The body is read during the send so AssertCallPosted can check it after the call
                // has returned.
                LastBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
                return answer(request);
            }
        }

        /// <summary>
        /// The base address ends with a slash so the service's relative paths are appended to it.
        /// </summary>
        private static CallDataService CreateService(FakeHandler handler) =>
            new(new HttpClient(handler) { BaseAddress = new Uri("http://localhost:5080/") });

        private static HttpResponseMessage Answer(HttpStatusCode status, string json = "") =>
            new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        private static void AssertCallPosted(FakeHandler handler, string path, int codeId)
        {
            Assert.Equal(HttpMethod.Post, handler.LastRequest!.Method);
            Assert.Equal(path, handler.LastRequest.RequestUri!.AbsolutePath);
            using var body = JsonDocument.Parse(handler.LastBody!);
            // PostAsJsonAsync writes camel-case names under its web defaults, hence computerName
            // and codeId.
            Assert.Equal(Environment.MachineName, body.RootElement.GetProperty("computerName").GetString());
            Assert.Equal(codeId, body.RootElement.GetProperty("codeId").GetInt32());
        }

        [Fact]
        public async Task Load_ForThisComputer_FillsLocationAndCodesAndRaisesDataUpdated()
        {
            var handler = new FakeHandler(_ => Answer(HttpStatusCode.OK, DesktopJson));
            var service = CreateService(handler);
            int updates = 0;
            service.DataUpdated += () => updates++;
            // Before any load the service reports Loading and has no data.
            Assert.Equal(DataState.Loading, service.State);
            Assert.False(service.HasData);

            // InitializeAsync only runs a refresh; the next assert checks that it asked for this
            // machine's path.
            await service.InitializeAsync();

            Assert.Equal($"/api/desktop/{Environment.MachineName}", handler.LastRequest!.RequestUri!.AbsolutePath);
            Assert.Equal(1, updates);
            Assert.Equal(DataState.Success, service.State);
            Assert.True(service.HasData);
            Assert.Equal("Acil Servis", service.Location!.Name);
            Assert.Equal(new[] { (1, "Beyaz Kod", false), (2, "Mavi Kod", true) },
                service.Codes.Select(c => (c.Id, c.Name, c.IsActive)));
        }

        [Fact]
        public async Task Load_ForAnUnlistedComputer_SetsTheLocationError()
        {
            var service = CreateService(new FakeHandler(_ => Answer(HttpStatusCode.NotFound)));

            await service.RefreshAsync();

            Assert.Equal(DataState.Error, service.State);
            Assert.Equal("Konum Bulunamadı", service.ErrorTitle);
            Assert.Contains(Environment.MachineName, service.ErrorMessage);
            Assert.False(service.HasData);
        }

        [Fact]
        public async Task Load_FailingAfterAGoodLoad_KeepsTheDataUntilTheNextGoodLoad()
        {
            HttpResponseMessage? next = null;
            // While next is null the handler throws, as an unreachable server would; otherwise it
            // returns next.
            var service = CreateService(new FakeHandler(_ => next ?? throw new HttpRequestException("Connection refused")));
            next = Answer(HttpStatusCode.OK, DesktopJson);
            await service.RefreshAsync();
            int updates = 0;
            // Subscribed after the first good load, so only the two failing refreshes are counted.
            service.DataUpdated += () => updates++;

            // A thrown exception and a 500 both end in the catch with the connection error,
            // because EnsureSuccessStatusCode throws on 500.
            foreach (var failure in new[] { null, Answer(HttpStatusCode.InternalServerError) })
            {
                next = failure;
                await service.RefreshAsync();

                Assert.Equal(DataState.Error, service.State);
                Assert.Equal("Sunucuya Bağlanılamadı", service.ErrorTitle);
                Assert.Equal("Acil Servis", service.Location!.Name);
                Assert.Equal(2, service.Codes.Count);
            }
            Assert.Equal(2, updates);

            next = Answer(HttpStatusCode.OK, DesktopJson);
            await service.RefreshAsync();
            Assert.Equal(DataState.Success, service.State);
            // A later good load clears the error text left by the failures.
            Assert.Equal("", service.ErrorTitle);
        }

        [Fact]
        public async Task StartCall_PostsThisComputerAndCode_AndIsTrueOnlyOn200()
        {
            var status = HttpStatusCode.OK;
            var handler = new FakeHandler(_ => Answer(status));
            var service = CreateService(handler);

            Assert.True(await service.StartCallAsync(3));
            AssertCallPosted(handler, "/api/calls/start", 3);

            status = HttpStatusCode.Conflict;
            // 409 Conflict gives false, as any non-200 status would.
            Assert.False(await service.StartCallAsync(3));
        }

        [Fact]
        public async Task EndCall_PostsThisComputerAndCode_AndIsFalseWhenTheServerIsUnreachable()
        {
            bool reachable = true;
            var handler = new FakeHandler(_ => reachable ? Answer(HttpStatusCode.OK) : throw new HttpRequestException("Connection refused"));
            var service = CreateService(handler);

            Assert.True(await service.EndCallAsync(5));
            AssertCallPosted(handler, "/api/calls/end", 5);

            reachable = false;
            // A thrown HttpRequestException is caught and reported as false.
            Assert.False(await service.EndCallAsync(5));
        }
    }
}
