// Stand-in for the game's account service (sign-in and cloud storage of the player's record), plain
// and in memory. Settings as in Program.cs: accounts ("email:password;email2:password2", e.g. the
// environment variable GAMESERVER_ACCOUNTS). Sign-in gives a session token that later requests carry as
// ?token=; a session lasts sessionSeconds (default 3600) and all end when the server restarts. A missing
// or expired session gets 401.
// Errors answer {"message": ...}; the stored records are kept as sent (encrypted by the client).
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class Accounts
{
    public record Login(string email, string password);
    public record SyncRequest(int dataVersion, string uid);
    public record Update(string data, string uid, int dataVersion, int schemaVersion);

    static readonly Dictionary<string, string> passwords = new();
    static readonly Dictionary<string, (string email, DateTime until)> sessions = new();
    static readonly Dictionary<string, Update> stored = new();

    public static void Map(WebApplication app)
    {
        foreach (var a in (app.Configuration["accounts"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = a.Split(':', 2);
            passwords[p[0]] = p.Length > 1 ? p[1] : "";
        }
        var life = TimeSpan.FromSeconds(int.Parse(app.Configuration["sessionSeconds"] ?? "3600"));
        app.MapPost("/account/login", (Login l) =>
        {
            lock (passwords)
            {
                if (l.email == null || !passwords.TryGetValue(l.email, out var pw) || pw != l.password)
                    return Error(403, "wrong email or password");
                var t = Guid.NewGuid().ToString("N");
                sessions[t] = (l.email, DateTime.UtcNow + life);
                return Results.Json(new { token = t });
            }
        });
        app.MapPost("/account/sync", (HttpRequest q, SyncRequest r) =>
        {
            lock (passwords)
            {
                var email = Email(q);
                if (email == null) return Error(401, "not logged in");
                if (!stored.TryGetValue(email, out var s)) return State("NOT_CREATED");
                if (r.dataVersion > s.dataVersion) return State("TOO_NEW");
                if (r.dataVersion < s.dataVersion)
                    return Results.Json(new { state = "TOO_OLD", s.uid, s.data, s.schemaVersion });
                return State("SYNCED");
            }
        });
        foreach (var path in new[] { "/account/create", "/account/update" })
            app.MapPost(path, (HttpRequest q, Update d) =>
            {
                lock (passwords)
                {
                    var email = Email(q);
                    if (email == null) return Error(401, "not logged in");
                    stored[email] = d;
                    return Results.Text(d.dataVersion.ToString());
                }
            });
    }

    static string Email(HttpRequest q)
    {
        var t = q.Query["token"].ToString();
        return sessions.TryGetValue(t, out var s) && s.until > DateTime.UtcNow ? s.email : null;
    }

    static IResult State(string s) => Results.Json(new { state = s });

    static IResult Error(int code, string message) => Results.Json(new { message }, statusCode: code);
}
