// The start: plays the game in a console, in the engine's and the host app's place. It runs the
// frames, about 30 a second, and turns each typed line into a click; the end of input ends it.
using System.Collections.Concurrent;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

Host.Subscribe();
Scenes.Register();
SceneManager.LoadScene("MainMenu");

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;)
    {
        lines.Add(line);
    }
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
while (!lines.IsCompleted)
{
    Engine.Step((float)clock.Elapsed.TotalSeconds);
    clock.Restart();
    if (lines.TryTake(out var line, 33))
    {
        Host.Click(line);
    }
}

// One more frame shows what the last click changed.
Engine.Step((float)clock.Elapsed.TotalSeconds);

// The engine writes the player's preferences when the app quits.
PlayerPrefs.Save();
