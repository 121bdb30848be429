// Stand-in for the hospital's call server, which can't be had here: a small working replacement
// that serves the desktop program's contract from data.json and keeps the open calls in memory.
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://localhost:5080");
// Request logs are left out so that the lines for calls opened and closed stand out.
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var data = JsonSerializer.Deserialize<ServerData>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), JsonSerializerOptions.Web)!;
// Open calls by computer and code id; requests may run at once, so every use takes the lock.
var openCalls = new HashSet<(string Computer, int CodeId)>();

LocationEntry? FindLocation(string computerName) =>
    data.Locations.FirstOrDefault(l => l.Computers.Contains(computerName));

void Log(string computerName, int codeId, string what) =>
    Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {FindLocation(computerName)!.Name}  {computerName}  " +
                      $"{data.Codes.First(c => c.Id == codeId).Name}  {what}");

app.MapGet("/api/desktop/{computerName}", (string computerName) =>
{
    var location = FindLocation(computerName);
    if (location == null) return Results.NotFound();
    lock (openCalls)
        return Results.Ok(new
        {
            Location = new { location.Name },
            Codes = data.Codes.Select(c => new { c.Id, c.Name, IsActive = openCalls.Contains((computerName, c.Id)) }).ToList(),
        });
});

app.MapPost("/api/calls/start", (CallRequest call) =>
{
    if (FindLocation(call.ComputerName) == null || data.Codes.All(c => c.Id != call.CodeId)) return Results.NotFound();
    lock (openCalls)
        if (!openCalls.Add((call.ComputerName, call.CodeId))) return Results.Conflict();
    Log(call.ComputerName, call.CodeId, "açıldı");
    return Results.Ok();
});

app.MapPost("/api/calls/end", (CallRequest call) =>
{
    lock (openCalls)
        if (!openCalls.Remove((call.ComputerName, call.CodeId))) return Results.NotFound();
    Log(call.ComputerName, call.CodeId, "kapandı");
    return Results.Ok();
});

app.Run();

record CodeEntry(int Id, string Name);
record LocationEntry(string Name, List<string> Computers);
record ServerData(List<CodeEntry> Codes, List<LocationEntry> Locations);
record CallRequest(string ComputerName, int CodeId);
