/*
 * Runs one timed cashier game. Each round generates an ice cream and the customer's payment. The
 * player opens the till with ReceiveMoney, builds change with Change and Clear, and finishes the
 * round with Next, which scores the previous round before dealing a new one. GiveChange separates
 * the two phases: false while the ice cream is shown, true while change is counted. The clock
 * starts at the first ReceiveMoney with 30 seconds; wrong change costs 5 seconds and a Perfect
 * round adds 3. Update counts the displayed score up one point per frame, and GameOver compares
 * the result with the stored record and passes improvements to HighScoreService.
 */
using Assets.Scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameControllerScript : MonoBehaviour
{
    [Header("Text")]
    public Text billText;
    public Text cashReceivedText;
    public Text cashRegisterDisplayText;
    public Text cashRegisterInstructionText;
    public Text changeGivenText;
    public Text iceCreamDescriptionText;
    public Text statusText;
    public Text instructionsText;
    public Text timerText;
    /// <summary>
    /// Two labels that show the same running score; Update writes both.
    /// </summary>
    public Text[] scoreText;
    public Text newHighScoreText;
    public Text highScoreText;
    public InputField usernameInput;

    [Header("Game Over")]
    public GameObject gameOverPanel;
    public Button playAgainButton;

    [Header("Face")]
    public GameObject facePanel;
    public GameObject face;
    public Sprite[] faceSprite;

    [Header("Ice Cream")]
    public GameObject iceCreamPanel;
    public GameObject iceCreamBaseConePrefab;
    public GameObject iceCreamBaseCupPrefab;

    public GameObject iceCreamFlavourVanillaPrefab;
    public GameObject iceCreamFlavourStrawberryPrefab;
    public GameObject iceCreamFlavourBananaPrefab;
    public GameObject iceCreamFlavourChocolatePrefab;
    public GameObject iceCreamFlavourMintPrefab;

    public GameObject iceCreamToppingPanelPrefab;
    public GameObject iceCreamToppingFlakePrefab;
    public GameObject iceCreamToppingChocolateChipsPrefab;
    public GameObject iceCreamToppingSprinklesPrefab;

    [Header("Monies")]
    public GameObject changePanel;
    public GameObject tillPanel;

    public GameObject NoteToGivePrefab;
    public GameObject CoinGoldToGivePrefab;
    public GameObject CoinSilverToGivePrefab;
    public GameObject CoinBronzeToGivePrefab;

    [Header("Progress Bar")]
    public Image ProgressBar;

    [Header("Game Values")]
    public bool GiveChange;
    /// <summary>
    /// Set by ReceiveMoney; until then neither the clock nor the score counter moves.
    /// </summary>
    public bool clockStarted;

    [Header("Clock")]
    private float timeLeft = 30.0f;

    [Header("Audio Sources")]
    [SerializeField]
    private AudioSource buttonAS;

    [SerializeField]
    private AudioSource buzzerAS;

    [SerializeField]
    private AudioSource cashRegisterAS;

    [SerializeField]
    private AudioSource incorrectAS;

    [SerializeField]
    private AudioSource coinAS;

    [SerializeField]
    private AudioSource noteAS;

    [SerializeField]
    private AudioSource note2AS;

    [Header("Buttons")]
    public Button ReceiveMoneyButton;

    public Button okButton;

    private bool gameIsOver = false;

    private decimal bill;
    private decimal cashReceived;
    private decimal changeGiven;
    /// <summary>
    /// Every piece handed over this round, one entry per click, so repeated values appear more than
    /// once.
    /// </summary>
    private List<Money> changeGivenMonies;
    private decimal score;
    /// <summary>
    /// Points awarded but not yet displayed; Update moves them into score one per frame.
    /// </summary>
    private decimal scoreToAdd;
    /// <summary>
    /// Together with incorrectCount, sets the accuracy multiplier in CalculateScore.
    /// </summary>
    private int correctCount = 0;
    private int incorrectCount = 0;
    private HighScore myHighscore;

    private IceCreamFactory iceCreamFactory;
    private MoneyFactory moneyFactory;
    private List<Money> denominations;

    /// <summary>
    /// Needs MusicController.instance and HighScoreService.instance to be set already. The call to
    /// Next gets past its GiveChange guard only if that serialized field starts true.
    /// </summary>
    void Start()
    {
        MusicController.instance.PlayGameplayMusic();

        myHighscore = HighScoreService.instance.GetMyHighScore();

        moneyFactory = new MoneyFactory();
        denominations = moneyFactory.CreateDenominations("US");

        iceCreamFactory = new IceCreamFactory();

        changeGivenMonies = new List<Money>();

        // Start first round
        Next();

        // Reset game values
        timeLeft = 30.0f;
        gameIsOver = false;

        StartCoroutine(WaitForSeconds(2.0f, () => {
            instructionsText.GetComponent<Animator>().Play("FadeInInstructionText");
        }));
    }

    void Update()
    {
        if (!gameIsOver && clockStarted)
        {
            // A penalty can push timeLeft below zero in a single step; the next frame then ends
            // the game, and gameIsOver keeps this block from running again.
            timeLeft -= Time.deltaTime;

            if (timeLeft < 0)
            {
                GameOver();
            }
            else if (timerText != null)
            {
                // Shows whole seconds remaining, so 29.7 displays as 29.
                timerText.text = Mathf.Floor(timeLeft).ToString();
            }

            // A fractional award is rounded up in frames: 7.5 pending takes eight frames and
            // leaves -0.5, which comes off the next award, so two awards of 7.5 show as 8 and then
            // 7 points.
            if (scoreToAdd > 0)
            {
                score++;

                var text = Math.Ceiling(score).ToString();

                scoreText[0].text = text;
                scoreText[1].text = text;

                scoreToAdd--;
            }
        }

        // Runs every frame, even before the clock starts, so the bar shows the untouched 30
        // seconds as full.
        ProgressBar.fillAmount = timeLeft / 30.0f;
    }

    /// <summary>
    /// Opens the change phase. The register switches from the bill to the change due, so a 3.75
    /// bill paid with 5 shows $1.25. The first call also starts the clock.
    /// </summary>
    public void ReceiveMoney()
    {
        MusicController.instance.Play(noteAS);

        instructionsText.gameObject.SetActive(false);

        clockStarted = true;

        cashRegisterInstructionText.text = "CHANGE TO GIVE";
        cashRegisterDisplayText.text = string.Format("${0}", cashReceived - bill);

        GiveChange = true;
        ReceiveMoneyButton.gameObject.SetActive(!GiveChange);

        tillPanel.GetComponent<Animator>().SetBool("OpenTill", GiveChange);

        // Appears half a second later; Next hides it again at the start of every round.
        StartCoroutine(WaitForSeconds(0.5f, () => {
            okButton.gameObject.SetActive(true);
        }));
    }

    IEnumerator WaitForSeconds(float seconds, Action callBack)
    {
        yield return new WaitForSeconds(seconds);
        callBack();
    }

    void GameOver()
    {
        MusicController.instance.Play(buzzerAS);

        gameIsOver = true;

        gameOverPanel.SetActive(gameIsOver);
        timerText.text = "Game Over";

        // A stored name is put in the input for editing unless it is blank or the default Guest.
        if (!string.IsNullOrEmpty((myHighscore.name ?? string.Empty).Trim()) && (myHighscore.name ?? string.Empty).Trim() != "Guest")
        {
            usernameInput.text = myHighscore.name;
        }

        okButton.gameObject.SetActive(false);

        int scoreInt = Convert.ToInt32(Math.Ceiling(score));

        // A new personal best replaces myHighscore.score and hides Play Again; otherwise Play
        // Again stays available.
        if (scoreInt > myHighscore.score)
        {
            myHighscore.score = scoreInt;
            playAgainButton.gameObject.SetActive(false);
            newHighScoreText.text = "New personal best score!";
        }
        else
        {
            playAgainButton.gameObject.SetActive(true);
            newHighScoreText.text = "Score";
        }

        // If there is a new highscore save it to player prefs and server
        if (scoreInt > myHighscore.score || scoreInt > myHighscore.sessionScore)
        {
            // A new best has already been copied into myHighscore.score above, so the first test
            // is false at this point and a save happens when scoreInt beats sessionScore. For
            // example, scores of 40 then 30 in one run are saved once, at 40.
            myHighscore.sessionScore = scoreInt;

            StartCoroutine(HighScoreService.instance.SetHighScore(myHighscore, (bool success) =>
            {
                if (!success)
                {
                    Debug.Log("Error saving highscore");
                }
            }));
        }


        highScoreText.text = myHighscore.score.ToString();
    }

    public void PlayGameAgain()
    {
        MusicController.instance.Play(buttonAS);

        SceneManager.LoadScene("Gameplay");
    }

    public void Highscores()
    {
        MusicController.instance.Play(buttonAS);

        SceneManager.LoadScene("Highscores");
    }

    /// <summary>
    /// Returns at once while GiveChange is false, so a round is scored and replaced only during the
    /// change phase. Otherwise it scores the change due and the change given from the old round
    /// before resetting them.
    /// </summary>
    public void Next()
    {
        if(!GiveChange)
        {
            return;
        }

        // Calculate score for round
        CalculateScore(cashReceived - bill, changeGiven, changeGivenMonies);

        // Reset round values
        bill = 0;
        cashReceived = 0;
        changeGiven = 0;
        changeGivenMonies.Clear();
        okButton.gameObject.SetActive(false);

        // Generate ice cream
        var iceCream = iceCreamFactory.Generate();
        bill = iceCream.GetPrice();

        // Generate money to pay bill
        var cashReceivedMoney = moneyFactory.ReceiveMoney(bill, denominations);
        // cashReceived is the sum of the generated payment, so pieces worth 5 and 1 make 6.
        foreach (Money money in cashReceivedMoney)
        {
            cashReceived += money.Value;
        }
            
        // Update text values
        cashReceivedText.text = string.Format("${0}", cashReceived);
        SetChangeText();
        iceCreamDescriptionText.text = iceCream.GetDescription();

        // Running animations
        changePanel.GetComponent<Animator>().Play("GiveChange");

        // Back to the ice cream phase: the till closes, and Receive Money returns after the render
        // delay.
        GiveChange = false;
        tillPanel.GetComponent<Animator>().SetBool("OpenTill", GiveChange);

        StartCoroutine(DelayRenderIceCream(iceCream));
    }

    /// <summary>
    /// Three half-second steps. First the status line and the outgoing face animate. Then the new
    /// face and ice cream are drawn and the bill is shown on the register. Finally the face slides
    /// in and the Receive Money button reappears.
    /// </summary>
    IEnumerator DelayRenderIceCream(IceCream iceCream)
    {
        yield return new WaitForSeconds(0.5f);

        statusText.GetComponent<Animator>().Play("Status");
        facePanel.GetComponent<Animator>().Play("SlideOut");

        yield return new WaitForSeconds(0.5f);

        RenderFace();
        RenderIceCream(iceCream);
        bill = iceCream.GetPrice();

        cashRegisterInstructionText.text = "ICE CREAM TOTAL";
        cashRegisterDisplayText.text = string.Format("${0}", bill);
        iceCreamPanel.gameObject.SetActive(true);

        // The face panel is switched on here only before the first ReceiveMoney.
        if (!clockStarted)
        {
            facePanel.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);
        facePanel.GetComponent<Animator>().Play("SlideIn");
        ReceiveMoneyButton.gameObject.SetActive(!GiveChange);
    }

    private void RenderFace()
    {
        // Random.Range with integer bounds excludes the upper bound, so any index from 0 to
        // Length-1 can be picked.
        face.GetComponent<SpriteRenderer>().sprite = faceSprite[UnityEngine.Random.Range(0, faceSprite.Length)];
    }

    /// <summary>
    /// Rebuilds the ice cream from the names of its base, flavours and toppings, each matched
    /// exactly against the case strings below.
    /// </summary>
    private void RenderIceCream(IceCream iceCream)
    {
        // We start with 2 because 0 and 1 are reserved for the cone/cup and ice cream flavour
        int sortingOrder = 2;
        
        // Clear previous
        foreach (Transform child in iceCreamPanel.transform)
        {
            Destroy(child.gameObject);
        }

        GameObject iceCreamBase = null;

        // Ice Cream Base
        switch (iceCream.Base.Name)
        {
            case "Cone":
                iceCreamBase = Instantiate(iceCreamBaseConePrefab);                
                break;
            case "Cup":
                iceCreamBase = Instantiate(iceCreamBaseCupPrefab);
                break;

            default:
                Debug.Log(iceCream.Base.Name + " not implemented.");
                break;
        }

        iceCreamBase.transform.SetParent(iceCreamPanel.transform, false);
        // sortingOrder rises by one per sprite so later layers draw on top: a cone with two
        // flavours and one topping gets 2, 3, 4 and 5.
        iceCreamBase.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder++;

        GameObject flavour = null;

        // Ice Cream Flavour
        foreach (var item in iceCream.Flavours)
        {
            switch (item.Name)
            {
                case "Vanilla":
                    flavour = Instantiate(iceCreamFlavourVanillaPrefab);
                    break;
                case "Strawberry":
                    flavour = Instantiate(iceCreamFlavourStrawberryPrefab);
                    break;
                case "Banana":
                    flavour = Instantiate(iceCreamFlavourBananaPrefab);
                    break;
                case "Chocolate":
                    flavour = Instantiate(iceCreamFlavourChocolatePrefab);
                    break;
                case "Mint":
                    flavour = Instantiate(iceCreamFlavourMintPrefab);
                    break;

                default:
                    Debug.Log(item.Name + " not implemented.");
                    break;
            }

            flavour.transform.SetParent(iceCreamPanel.transform, false);
            flavour.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder++;
        }

        // Toppings Group
        var toppingPanel = Instantiate(iceCreamToppingPanelPrefab);
        // Toppings are parented to this group object, not to the ice cream panel directly.
        toppingPanel.transform.SetParent(iceCreamPanel.transform, false);

        GameObject topping = null;

        // Ice Cream Toppings
        foreach (var item in iceCream.Toppings)
        {
            switch (item.Name)
            {
                case "Chocolate chips":
                    topping = Instantiate(iceCreamToppingChocolateChipsPrefab);
                    break;
                case "Flake":
                    topping = Instantiate(iceCreamToppingFlakePrefab);
                    break;
                case "Sprinkles":
                    topping = Instantiate(iceCreamToppingSprinklesPrefab);
                    break;

                default:
                    Debug.Log(item.Name + " not implemented.");
                    break;
            }

            topping.transform.SetParent(toppingPanel.transform, false);
            topping.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder++;
        }
    }

    /// <summary>
    /// Empties the change built so far without touching the bill or the cash received, so the
    /// player can start counting again.
    /// </summary>
    public void Clear()
    {
        // Clear change
        changeGiven = 0;
        changeGivenMonies.Clear();
        SetChangeText();

        foreach(Transform child in changePanel.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Awards points for the round just finished. Change given that equals change due counts as
    /// right, whatever pieces were used. A right answer is Perfect when the pieces include the
    /// largest denomination not above the change due, and Correct otherwise.
    /// </summary>
    private void CalculateScore(decimal changeToGive, decimal changeGiven, List<Money> cashGivenMonies)
    {
        statusText.text = string.Empty;

        // Must be the first turn
        if (changeToGive == 0 && changeGiven == 0 && cashGivenMonies.Count == 0)
        {
            // An exact payment with nothing handed back. Before the clock starts this is the empty
            // starting state and scores nothing; after that it is worth one point.
            if (!clockStarted)
            {
                return;
            }
            else
            {
                scoreToAdd += 1;

                MusicController.instance.Play(cashRegisterAS);

                return;
            }
        }

        /* CALCULATE SCORE HERE: (BASE SCORE + (AMOUNT OF NOTES TO GIVE TO CUSTOMER)) * (CORRECT / (CORRECT + WRONG)) */

        int baseScore = 10;
        baseScore = (baseScore == 0) ? 1 : baseScore;
        // Accuracy stays 1 until there has been at least one right and one wrong round. With 3
        // right and 1 wrong it is 0.75, so a Perfect round of 2 pieces earns (10 + 2) times 0.75 =
        // 9.
        var accuracy = correctCount == 0 || incorrectCount == 0 ? 1m : (decimal)correctCount / (correctCount + incorrectCount);

        // Any difference, too much or too little, counts as wrong and costs 5 seconds.
        if(changeToGive - changeGiven != 0)
        {
            MusicController.instance.Play(incorrectAS);

            incorrectCount++;
            statusText.text = "Incorrect";

            timeLeft -= 5f;
        }
        else
        {
            MusicController.instance.Play(cashRegisterAS);

            // The target stays the full change due, so every pass looks for the same largest
            // denomination. If 0.25 is the largest one not above 0.40, four pieces of 0.10 give
            // Correct, while 0.25, 0.10 and 0.05 give Perfect.
            decimal copyBillType = changeToGive;
            foreach (Money cashGiven in cashGivenMonies)
            {
                Money biggestMoney = null;

                for (int i = 0; i < denominations.Count; i++)
                {
                    if (denominations[i].Value <= copyBillType)
                    {
                        if (biggestMoney == null || denominations[i].Value > biggestMoney.Value)
                        {
                            biggestMoney = denominations[i];
                        }
                    }
                }

                Money result = null;
                for (int i = 0; i < cashGivenMonies.Count; i++)
                {
                    if (cashGivenMonies[i].Value == biggestMoney.Value)
                    {
                        result = cashGivenMonies[i];
                    }
                }

                if (result == null)
                {
                    statusText.text = "Correct";

                    correctCount++;
                    scoreToAdd += baseScore * accuracy;
                    break;
                }
            }

            // statusText was cleared on entry, so it is still empty only when no pass set Correct.
            if (statusText.text == string.Empty)
            {
                statusText.text = "Perfect";

                correctCount++;
                scoreToAdd += (baseScore + cashGivenMonies.Count) * accuracy;

                // Only Perfect rounds add time.
                timeLeft += 3.0f;
            }
        }
    }

    /// <summary>
    /// value is parsed with the invariant culture and must equal a denomination's Value; otherwise
    /// money stays null and money.Type throws.
    /// </summary>
    public void Change(string value)
    {
        // Find money type
        Money money = null;
        // Each denomination is compared with the value parsed with the invariant culture, so
        // "0.25" matches a denomination worth 0.25 whatever the device's decimal separator.
        foreach(Money item in denominations)
        {
            if (item.Value == decimal.Parse(value, CultureInfo.InvariantCulture))
            {
                money = item;
                changeGivenMonies.Add(item);
                break;
            }
        }

        // Play respective money type sound
        switch (money.Type)
        {
            // Notes play one sound; every other type, including any not listed, plays the coin
            // sound.
            case EnumMoneyType.Note:
                MusicController.instance.Play(note2AS);
                break;
            case EnumMoneyType.GoldCoin:
            case EnumMoneyType.SilverCoin:
            case EnumMoneyType.BronzeCoin:
            default:
                MusicController.instance.Play(coinAS);
                break;
        }

        // Update change given and text
        changeGiven += money.Value;
        SetChangeText();

        // Render money to give
        RenderAddToChangeToGive(money);
    }

    /// <summary>
    /// Keeps one UI element per distinct value, with a count. The first piece of a value creates
    /// the element; later pieces find it by its first Text label and update its second Text. The
    /// prefabs therefore need at least two Text children in that order.
    /// </summary>
    private void RenderAddToChangeToGive(Money money)
    {
        int count = 0;
        foreach(var changeGivenMoney in changeGivenMonies)
        {
            if (changeGivenMoney.Value == money.Value)
            {
                count++;
            }
        }

        // Create new ui element
        if(count == 1)
        {
            GameObject newUiElement = null;

            switch (money.Type)
            {
                case EnumMoneyType.GoldCoin:
                    newUiElement = Instantiate(CoinGoldToGivePrefab);
                    break;
                case EnumMoneyType.SilverCoin:
                    newUiElement = Instantiate(CoinSilverToGivePrefab);
                    break;
                case EnumMoneyType.BronzeCoin:
                    newUiElement = Instantiate(CoinBronzeToGivePrefab);
                    break;
                case EnumMoneyType.Note:
                default:
                    newUiElement = Instantiate(NoteToGivePrefab);
                    break;
            }

            var texts = newUiElement.GetComponentsInChildren<Text>();
            texts[0].text = money.ToString();
            texts[1].text = string.Format("x{0}", count);

            newUiElement.transform.SetParent(changePanel.transform, false);
        }
        // Update already added ui element
        else
        {
            foreach (Transform child in changePanel.transform)
            {
                if (child.GetComponentsInChildren<Text>()[0].text == money.ToString())
                {
                    child.GetComponentsInChildren<Text>()[1].text = string.Format("x{0}", count);
                    break;
                }
            }
        }
    }

    private void SetChangeText()
    {
        changeGivenText.text = string.Format("Change Given: {0}", changeGiven);
    }

    /// <summary>
    /// A failed save is raised as an exception from inside the coroutine's callback.
    /// </summary>
    public void ChangeUsername(InputField input)
    {
        StartCoroutine(HighScoreService.instance.ChangeUsername(input.text, myHighscore,
                            (bool success) =>
                            {
                                if (!success)
                                {
                                    throw new Exception("Error saving to webserver");
                                }
                            }));
    }
}
