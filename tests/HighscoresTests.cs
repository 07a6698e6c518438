/*
 * Checks the Highscores screen against a local high-score server seeded with entries: which rows
 * it lists for the month or all time, how renaming is saved and sent, and what an unreachable
 * server leaves behind. OpenHighscores stores this player's id in PlayerPrefs before the screen
 * opens, so the list can mark the player's own row, then waits for loading to end.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HighscoresTests
{
    /// <summary>
    /// The id of the player running the tests; seeded entries with it are the rows expected to be
    /// highlighted.
    /// </summary>
    const string Me = "6f9a0d3e-1c1b-4e55-9a57-0c2d7e1b5a11";
    /// <summary>
    /// Entries stamped with this month take part in the month view; the value comes from the UTC
    /// clock when the class loads.
    /// </summary>
    static readonly string ThisMonth = DateTime.UtcNow.ToString("yyyy-MM");

    /// <summary>
    /// Builds one stored record for the server; by default the entry is unblocked and in USD.
    /// </summary>
    static HighScoresServer.Entry Entry(string id, string name, int score, int monthlyScore, string month, bool block = false, string currency = "USD") =>
        new HighScoresServer.Entry { Game = "IceCreamCashier", Id = id, Name = name, Score = score, MonthlyScore = monthlyScore, Month = month, Block = block, Currency = currency };

    /// <summary>The rows shown: number, name and score, and whether the row is highlighted as mine.</summary>
    public static string[] Rows() => Game.Find<HighscoresControllerScript>().scoreList.transform.Cast<Transform>()
        .Select(row => string.Join(" ", new[] { "Number", "Name", "Score" }.Select(column => row.Find(column).GetComponent<Text>().text))
            + (row.GetComponent<Image>().color == Color.yellow ? " (mine)" : ""))
        .ToArray();

    static Game OpenHighscores(Server server)
    {
        var game = new Game(highscores: server.Url);
        // Set after Game is built, because the constructor points PlayerPrefs at a new file.
        PlayerPrefs.SetString(HighScoreProperty.Id, Me);
        game.Click("Highscores");
        game.UntilListed();
        return game;
    }

    [Fact]
    public void TheListShowsMyCurrencyForTheMonthOrAllTimeSkippingOthersBlockedAndHighlightsMine()
    {
        // Month view, worked through: Me stays despite being blocked, as own rows are kept; Ann
        // stays; Bob is from another month, Cat is blocked and Eve uses EUR, so all three drop
        // out. The rows rank by monthly score, 60 then 40.
        using var server = new Server(
            Entry(Me, "Me", 30, 60, ThisMonth, block: true),
            Entry("ann", "Ann", 50, 40, ThisMonth),
            Entry("bob", "Bob", 90, 90, "2000-01"),
            Entry("cat", "Cat", 70, 70, ThisMonth, block: true),
            Entry("eve", "Eve", 100, 100, ThisMonth, currency: "EUR"));
        var game = OpenHighscores(server);
        Assert.Equal(new[] { "1 Me 60 (mine)", "2 Ann 40" }, Rows());

        // All time ranks by Score: Bob returns with 90 because months no longer matter, then Ann
        // 50 and Me 30, while Cat and Eve stay out.
        game.Click("UpdateFor AllTime");
        game.UntilListed();
        Assert.Equal(new[] { "1 Bob 90", "2 Ann 50", "3 Me 30 (mine)" }, Rows());

        // Switched again before the month's list came: only the all-time list is drawn.
        Host.Click("UpdateFor Month");
        game.Click("UpdateFor AllTime");
        game.UntilListed();
        // The extra half second gives a late month response time to arrive; the rows must still be
        // the all-time ones.
        game.Seconds(0.5f);
        Assert.Equal(new[] { "1 Bob 90", "2 Ann 50", "3 Me 30 (mine)" }, Rows());
    }

    [Fact]
    public void RenamingSavesAndSendsTheNameAndAnEmptyNameChangesNothing()
    {
        using var server = new Server(Entry(Me, "Guest", 30, 30, ThisMonth));
        var game = OpenHighscores(server);
        // The server file as it stood after listing, so the test can show that an empty name sends
        // nothing.
        var sent = File.ReadAllText(server.File);

        // The click carries no name; after half a second, neither the saved name nor the server
        // file may have changed.
        game.Click("ChangeUsername  ");
        game.Seconds(0.5f);
        // The default of Guest makes the check pass both when no name is stored and when it is
        // still Guest.
        Assert.Equal("Guest", PlayerPrefs.GetString(HighScoreProperty.Name, "Guest"));
        Assert.Equal(sent, File.ReadAllText(server.File));

        game.Click("ChangeUsername Ann");
        // Waits for the list to redraw with the new name, since the change reaches the list
        // through the server.
        game.Until(() => Rows().SequenceEqual(new[] { "1 Ann 30 (mine)" }));
        Assert.Equal("Ann", PlayerPrefs.GetString(HighScoreProperty.Name));
        Assert.Contains("\"name\": \"Ann\"", File.ReadAllText(server.File));
    }

    [Fact]
    public void AnUnreachableServerLeavesTheListEmptyAndLogsTheError()
    {
        var errors = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(errors);
        try
        {
            // Game's default high-score address is port 1 on the local machine, which this test
            // expects to fail.
            var game = new Game();
            game.Click("Highscores");
            game.UntilListed();
            // The loading indicator still goes away after the failure, so UntilListed returns and
            // no rows are drawn.
            Assert.Empty(Rows());
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Contains("Error downloading", errors.ToString());
    }
}
