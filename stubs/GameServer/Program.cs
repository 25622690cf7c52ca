// Stand-in for the game's servers, on 127.0.0.1 only: the ping that lists the rooms, the version
// check (/init), the account service (Accounts.cs) and the RFNEet room relay (/rfws, Relay.cs).
// Settings, each from --name VALUE or the environment variable GAMESERVER_NAME:
//   port (default 8787), rooms ("id:max,id:max", default "TankIONO1:20"), minVersion (default 0).
using System.Globalization;

var builder = WebApplication.CreateBuilder(args);
builder.Configuration.AddEnvironmentVariables("GAMESERVER_");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var cfg = builder.Configuration;
builder.WebHost.UseUrls("http://127.0.0.1:" + (cfg["port"] ?? "8787"));
var app = builder.Build();
app.UseWebSockets();

var minVersion = float.Parse(cfg["minVersion"] ?? "0", CultureInfo.InvariantCulture);
app.MapGet("/init", () => Results.Json(new { androidMinVersion = minVersion, iosMinVersion = minVersion, desktopMinVersion = minVersion }));
Relay.Map(app, cfg["rooms"] ?? "TankIONO1:20");
Accounts.Map(app);
app.Run();
