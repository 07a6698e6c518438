using System.Text.Json;
using Microsoft.AspNetCore.Builder;

/// <summary>The high-score server stand-in on a free port, with a file of its own.</summary>
public sealed class Server : IDisposable
{
    readonly WebApplication app;

    public Server(params HighScoresServer.Entry[] entries)
    {
        if (entries.Length > 0)
        {
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(entries, new JsonSerializerOptions(JsonSerializerDefaults.Web)));
        }
        app = HighScoresServer.Start(0, File);
    }

    public string File { get; } = Game.NewFile();

    public string Url => app.Urls.First();

    public void Dispose() => app.StopAsync().Wait();
}
