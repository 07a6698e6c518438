// High-score server stand-in: a plain replacement for the game's high-score web service, on
// ASP.NET Core's own server, bound to 127.0.0.1. It keeps, for each game and player, the name, the
// currency, the best score and this month's best in a JSON file, so that they outlive a restart.
// Usage: HighScoresWebAPI PORT FILE
using System.Text.Json;

HighScoresServer.Start(int.Parse(args[0]), args[1]).WaitForShutdown();

public static class HighScoresServer
{
    public class Entry
    {
        public string Game { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Currency { get; set; }
        public int Score { get; set; }
        public int MonthlyScore { get; set; }
        /// <summary>The month of the last post, as yyyy-MM.</summary>
        public string Month { get; set; }
        /// <summary>Set by hand in the file; the game hides a blocked player from the others.</summary>
        public bool Block { get; set; }
    }

    static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { WriteIndented = true };

    static string ThisMonth => DateTime.UtcNow.ToString("yyyy-MM");

    public static WebApplication Start(int port, string file)
    {
        var entries = File.Exists(file) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file), Json) : new List<Entry>();
        var app = WebApplication.Create();
        app.Urls.Add($"http://127.0.0.1:{port}");

        app.MapPost("/api/HighScores", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string game = form["game"], id = form["id"];
            int score = int.Parse(form["score"]), monthlyScore = int.Parse(form["monthlyScore"]);
            lock (entries)
            {
                var entry = entries.Find(e => e.Game == game && e.Id == id);
                if (entry == null)
                {
                    entries.Add(entry = new Entry { Game = game, Id = id });
                }
                entry.Name = form["name"];
                entry.Currency = form["currency"];
                entry.Score = Math.Max(entry.Score, score);
                entry.MonthlyScore = entry.Month == ThisMonth ? Math.Max(entry.MonthlyScore, monthlyScore) : monthlyScore;
                entry.Month = ThisMonth;
                File.WriteAllText(file, JsonSerializer.Serialize(entries, Json));
            }
            return Results.Ok();
        });

        // For the month: this month's posts by monthlyScore; else all by score; highest first.
        app.MapGet("/api/HighScores", (string game, bool forMonth, string currency) =>
        {
            lock (entries)
            {
                var results = entries.Where(e => e.Game == game && e.Currency == currency && (!forMonth || e.Month == ThisMonth))
                    .OrderByDescending(e => forMonth ? e.MonthlyScore : e.Score)
                    .Select((e, i) => new { id = e.Id, number = i + 1, name = e.Name, score = e.Score, monthlyScore = e.MonthlyScore, block = e.Block, currency = e.Currency })
                    .ToList();
                return Results.Json(new { results });
            }
        });

        app.Start();
        return app;
    }
}
