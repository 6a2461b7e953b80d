// Stand-in for the online (play-by-mail) game server: accounts, games and saves kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
// A second argument names the process that started the stand-in (a test run): it ends with that process.
if (args.Length > 1) _ = Task.Run(async () => { while (true) { await Task.Delay(500); try { System.Diagnostics.Process.GetProcessById(int.Parse(args[1])).Dispose(); } catch (ArgumentException) { Environment.Exit(0); } } });
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var users = new Dictionary<string, Account>();
var games = new Dictionary<string, Game>();
var saves = new Dictionary<string, byte[]>();
int nextId = 0;
var gate = new object();
string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
IResult Text(string s, int code = 200) => Results.Text(s, "text/plain", statusCode: code);

// Each endpoint reads the posted form and answers under one lock.
void Post(string path, Func<IFormCollection, IResult> handler) => app.MapPost("/" + path, async (HttpRequest req) =>
{
    var form = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
    IResult result;
    lock (gate) result = handler(form);
    Console.WriteLine($"{path} {string.Join(" ", form.Where(f => f.Key != "password").Select(f => f.Key + "=" + f.Value))}{string.Concat(form.Files.Select(f => " file=" + f.FileName))}");
    return result;
});

Post("register", f =>
{
    string name = f["username"], email = f["email"];
    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(f["password"])) return Text("Missing information.", 400);
    if (users.ContainsKey(name) || users.Values.Any(u => u.email == email)) return Text("Already registered.");
    users[name] = new Account { username = name, password = f["password"], email = email, platform = f["platform"], created_on = Now(), last_login = Now() };
    return Text("Registered.");
});
Post("login", f =>
{
    if (!users.TryGetValue(f["username"].ToString(), out var u)) return Text("No records");
    if (u.password != f["password"]) return Text("Invalid input");
    u.last_login = Now();
    if (!string.IsNullOrEmpty(f["platform"])) u.platform = f["platform"];
    return Text("Logged in.");
});
Post("delete", f =>
{
    if (!users.TryGetValue(f["username"].ToString(), out var u)) return Text("No records");
    if (u.password != f["password"]) return Text("Invalid input");
    users.Remove(u.username);
    return Text("Deleted.");
});
Post("password_request", f =>
{
    string name = f["username"], email = f["email"];
    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email)) return Text("Missing information.");
    if (!users.TryGetValue(name, out var u)) return Text("Invalid username");
    if (u.email != email) return Text("Invalid email");
    u.pin = Random.Shared.Next(100000, 1000000).ToString();
    Console.WriteLine($"PIN for {name} ({email}): {u.pin}");
    return Text("PIN sent.");
});
Post("password_reset", f =>
{
    if (!users.TryGetValue(f["username"].ToString(), out var u)) return Text("Invalid username");
    if (u.pin == null || u.pin != f["pin"] || string.IsNullOrEmpty(f["password"])) return Text("Invalid PIN");
    u.password = f["password"];
    u.pin = null;
    return Text("Password changed!");
});
Post("search_users", f => Results.Text(JsonSerializer.Serialize(users.Values.ToDictionary(u => u.username,
    u => new { u.username, u.platform, u.created_on, u.last_login, matchWon = 0, matchLost = 0, ratio = 0f })), "application/json"));
Post("host", f =>
{
    if (!users.ContainsKey(f["username"].ToString())) return Text("No records", 400);
    string id = (++nextId).ToString();
    games[id] = new Game { mapID = id, mapName = f["mapName"], mapYear = f["mapYear"], mapSize = f["mapSize"], mapNation = f["nation"],
        userHost = f["username"], userJoin = "", userWin = "", userLost = "", userTurn = "", status = "open", created_on = Now(), last_turn = "", start = "", end = "", totalTurns = "0" };
    return Text(id);
});
Post("upload", f =>
{
    var file = f.Files["file"];
    if (file == null) return Text("Missing information.", 400);
    string id = Path.GetFileNameWithoutExtension(file.FileName);
    if (!games.ContainsKey(id)) return Text("No records", 404);
    using var ms = new MemoryStream();
    file.CopyTo(ms);
    saves[id] = ms.ToArray();
    return Text("File uploaded.");
});
Post("search", f =>
{
    string name = f["username"];
    var list = games.Values.Where(g => g.status == "open" || g.userHost == name || g.userJoin == name).ToDictionary(g => g.mapID);
    return list.Count == 0 ? Text("No open lobbies") : Results.Text(JsonSerializer.Serialize(list), "application/json");
});
Post("join", f =>
{
    string name = f["username"];
    if (!games.TryGetValue(f["mapID"].ToString(), out var g) || !saves.ContainsKey(g.mapID)) return Text("No records", 404);
    if (g.status != "open" || g.userHost == name || !users.ContainsKey(name)) return Text("Cannot join", 409);
    g.userJoin = name; g.status = "awaiting"; g.userTurn = name; g.start = g.last_turn = Now();
    return Results.Bytes(saves[g.mapID], "application/octet-stream");
});
Post("startturn", f =>
{
    if (!games.TryGetValue(f["mapID"].ToString(), out var g) || !saves.ContainsKey(g.mapID)) return Text("No records", 404);
    if (g.status != "awaiting" || g.userTurn != f["username"]) return Text("Not your turn", 409);
    return Results.Bytes(saves[g.mapID], "application/octet-stream");
});
Post("endturn", f =>
{
    string name = f["username"];
    if (!games.TryGetValue(f["mapID"].ToString(), out var g)) return Text("No records", 404);
    if (g.status != "awaiting" || g.userTurn != name) return Text("Not your turn", 409);
    g.userTurn = name == g.userHost ? g.userJoin : g.userHost;
    g.last_turn = Now();
    g.totalTurns = f["totalTurns"];
    return Text("OK");
});
Post("endgame", f =>
{
    string winner = f["username"];
    if (!games.TryGetValue(f["mapID"].ToString(), out var g)) return Text("No records", 404);
    g.status = "archived"; g.userWin = winner; g.userTurn = "";
    g.userLost = winner == g.userHost ? g.userJoin : winner == g.userJoin ? g.userHost : "";
    g.end = g.last_turn = Now();
    g.totalTurns = f["totalTurns"];
    return Text("OK");
});
Post("delete_match", f =>
{
    string id = f["mapID"], name = f["username"];
    if (!games.TryGetValue(id, out var g) || (g.userHost != name && g.userJoin != name)) return Text("No records");
    games.Remove(id); saves.Remove(id);
    return Text("OK");
});

Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{port}/");
app.Run($"http://127.0.0.1:{port}");

class Account { public string username, password, email, platform, created_on, last_login, pin; }
class Game
{
    public string mapID { get; set; } public string mapName { get; set; } public string mapYear { get; set; } public string mapSize { get; set; }
    public string mapNation { get; set; } public string userHost { get; set; } public string userJoin { get; set; } public string userWin { get; set; }
    public string userLost { get; set; } public string userTurn { get; set; } public string status { get; set; } public string created_on { get; set; }
    public string last_turn { get; set; } public string start { get; set; } public string end { get; set; } public string totalTurns { get; set; }
}
