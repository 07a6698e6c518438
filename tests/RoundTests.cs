/*
 * Plays rounds of the cashier game: waits for a customer's order, takes their money, gives change
 * by clicking coin and note buttons, and checks the status, timer, score, change panel and
 * game-over screen. Pieces works out greedy change from the US denominations, Give clicks once per
 * piece, and ReceiveMoney deals again until an order owes at least 5 cents. The last test also
 * uses a local high-score server and a kept PlayerPrefs file to follow a new best across two runs.
 */
using System.Globalization;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    /// <summary>
    /// The US values in the order the factory gives them; Pieces and First below walk them in that
    /// order.
    /// </summary>
    static readonly decimal[] Values = new MoneyFactory().CreateDenominations("US").Select(m => m.Value).ToArray();

    /// <summary>
    /// Drops a leading dollar sign, e.g. "$3.50" parses to 3.50.
    /// </summary>
    static decimal Money(Text text) => decimal.Parse(text.text.TrimStart('$'));

    /// <summary>The fewest pieces, largest first, from the given values.</summary>
    static IEnumerable<decimal> Pieces(decimal owed, IEnumerable<decimal> values)
    {
        // Greedy: takes each value as many times as it still fits, so with values 0.25, 0.10,
        // 0.05, 0.01 and 0.40 owed it yields 0.25, 0.10, 0.05.
        foreach (var value in values)
        {
            for (; owed >= value; owed -= value)
            {
                yield return value;
            }
        }
    }

    static void Give(Game game, IEnumerable<decimal> pieces)
    {
        foreach (var piece in pieces)
        {
            // One click per piece, so two $5 pieces take two clicks.
            game.Click($"Change {piece}");
        }
    }

    /// <summary>Waits for the order and takes the customer's money; an order that owes under 5¢ is dealt again.</summary>
    static decimal ReceiveMoney(Game game)
    {
        while (true)
        {
            // Gives the order time to appear before the bill is read.
            game.Seconds(1.6f);
            var round = Game.Find<GameControllerScript>();
            var bill = Money(round.cashRegisterDisplayText);
            game.Click("ReceiveMoney");
            var owed = Money(round.cashRegisterDisplayText);
            // After ReceiveMoney the display shows what is owed back, e.g. $10.00 received for a
            // $7.35 bill shows $2.65.
            Assert.Equal(Money(round.cashReceivedText) - bill, owed);
            if (owed >= 0.05m)
            {
                return owed;
            }
            // The round is replaced and the loop waits for the next order.
            game.Click("PlayGameAgain");
        }
    }

    [Fact]
    public void EachToppingOfAnOrderIsDrawnWithItsPrefab()
    {
        // Maps the names of the drawn topping clones to the names used in the order description.
        var prefabs = new Dictionary<string, string>
        {
            ["iceCreamToppingFlakePrefab(Clone)"] = "Flake",
            ["iceCreamToppingChocolateChipsPrefab(Clone)"] = "Chocolate chips",
            ["iceCreamToppingSprinklesPrefab(Clone)"] = "Sprinkles",
        };
        var seen = new HashSet<string>();
        var game = new Game();
        game.Click("PlayGame");
        // At most 20 orders, stopping once all three toppings have been seen; the last check fails
        // if one never turned up.
        for (int order = 0; order < 20 && seen.Count < 3; order++)
        {
            game.Seconds(1.2f);
            var round = Game.Find<GameControllerScript>();
            // Keeps only the topping names from the comma-separated description, in their order.
            var ordered = round.iceCreamDescriptionText.text.Split(',').Where(prefabs.ContainsValue).ToList();
            // The toppings drawn are the children of the topping panel clone, so they must match
            // the order item by item and in sequence.
            var drawn = round.iceCreamPanel.transform.Find("iceCreamToppingPanelPrefab(Clone)").Cast<Transform>()
                .Select(topping => prefabs[topping.gameObject.name]).ToList();
            Assert.Equal(ordered, drawn);
            seen.UnionWith(drawn);
            game.Click("PlayGameAgain");
        }
        Assert.Equal(3, seen.Count);
    }

    [Fact]
    public void ExactChangeInTheFewestPiecesIsPerfectAndCountsUp()
    {
        var game = new Game();
        game.Click("PlayGame");
        var pieces = Pieces(ReceiveMoney(game), Values).ToList();
        Give(game, pieces);
        var round = Game.Find<GameControllerScript>();
        // The panel groups pieces into one child per distinct value; the second Text of the first
        // group is its count, e.g. x2.
        Assert.Equal(pieces.Distinct().Count(), round.changePanel.transform.childCount);
        var first = round.changePanel.transform.GetChild(0).GetComponentsInChildren<Text>();
        Assert.Equal($"x{pieces.Count(p => p == pieces[0])}", first[1].text);

        var timer = int.Parse(round.timerText.text);
        game.Click("Next");
        Assert.Equal("Perfect", round.statusText.text);
        // Perfect change adds time to the clock; the range allows for a second ticking during the
        // click's frames.
        Assert.InRange(int.Parse(round.timerText.text) - timer, 2, 3);

        game.Seconds(2f);
        // The score is 10 plus one per piece given, e.g. four pieces score 14, and the panel is
        // emptied for the next order.
        Assert.Equal((10 + pieces.Count).ToString(), round.scoreText[0].text);
        Assert.Equal(0, round.changePanel.transform.childCount);
    }

    [Fact]
    public void ChangeWithoutTheBiggestPieceIsCorrectWrongChangeIncorrectAndClearEmpties()
    {
        var game = new Game();
        game.Click("PlayGame");
        var owed = ReceiveMoney(game);
        // The first value in Values that is not above the amount owed.
        var biggest = Values.First(v => v <= owed);
        // Greedy change from the remaining values, so it cannot be the fewest-pieces answer.
        Give(game, Pieces(owed, Values.Where(v => v != biggest)));
        var round = Game.Find<GameControllerScript>();
        game.Click("Next");
        Assert.Equal("Correct", round.statusText.text);
        game.Seconds(2f);
        // Correct change scores a flat 10, without the per-piece bonus that Perfect gets.
        Assert.Equal("10", round.scoreText[0].text);

        // No order owes $50 or more, as the customer stops paying once the bill is met.
        game.Click("ReceiveMoney");
        // With 0.25 below, this makes three distinct values, so three groups on the panel.
        game.Click("Change 50");
        game.Click("Change 20");
        // A device set to a comma-decimal language reads the coin buttons' values the same.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        game.Click("Change 0.25");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(3, round.changePanel.transform.childCount);
        // Clear sets the given total back to 0 and removes every group.
        game.Click("Clear");
        Assert.Equal("Change Given: 0", round.changeGivenText.text);
        Assert.Equal(0, round.changePanel.transform.childCount);
        // A single $50 is more than any order owes, so it is always wrong change.
        game.Click("Change 50");
        var timer = int.Parse(round.timerText.text);
        game.Click("Next");
        Assert.Equal("Incorrect", round.statusText.text);
        // Wrong change costs 5 to 6 seconds on the timer.
        Assert.InRange(timer - int.Parse(round.timerText.text), 5, 6);
        game.Seconds(1f);
        // Wrong change adds nothing, so the score stays at 10.
        Assert.Equal("10", round.scoreText[0].text);
    }

    [Fact]
    public void TheClockEndsTheGameAndANewBestIsKeptOnTheDeviceAndSent()
    {
        // A server with no seeded entries, so its file appears only once a score is sent.
        using var server = new Server();
        var prefs = Game.NewFile();
        var game = new Game(prefs, server.Url);
        game.Click("PlayGame");
        Give(game, Pieces(ReceiveMoney(game), Values));
        game.Click("Next");
        // 34 seconds outlasts the clock, including the time the perfect answer added.
        game.Seconds(34f);

        var round = Game.Find<GameControllerScript>();
        var score = int.Parse(round.scoreText[0].text);
        Assert.True(round.gameOverPanel.activeSelf);
        Assert.Equal("Game Over", round.timerText.text);
        Assert.Equal("New personal best score!", round.newHighScoreText.text);
        Assert.Equal(score.ToString(), round.highScoreText.text);
        // A new best hides Play Again; the lower score in the second run shows it.
        Assert.False(round.playAgainButton.gameObject.activeSelf);

        // The file appears once the score has been posted, which takes real time.
        game.Until(() => File.Exists(server.File));
        game.Click("Highscores");
        game.UntilListed();
        // A player who never set a name is listed as Guest.
        Assert.Equal(new[] { $"1 Guest {score} (mine)" }, HighscoresTests.Rows());

        // The next run knows the best; a game below it offers to play again.
        game = new Game(prefs, server.Url);
        Assert.Equal(score, HighScoreService.instance.GetMyHighScore().score);
        game.Click("PlayGame");
        ReceiveMoney(game);
        // 31 seconds with no change given lets the clock run out on a score below the kept best.
        game.Seconds(31f);
        round = Game.Find<GameControllerScript>();
        Assert.Equal("Score", round.newHighScoreText.text);
        Assert.Equal(score.ToString(), round.highScoreText.text);
        Assert.True(round.playAgainButton.gameObject.activeSelf);

        // Play Again hides the game-over panel, and Highscores can still be opened from the game
        // scene.
        game.Click("PlayGameAgain");
        Assert.False(Game.Find<GameControllerScript>().gameOverPanel.activeSelf);
        game.Click("Highscores");
        Assert.NotNull(Game.Find<HighscoresControllerScript>());
    }
}
