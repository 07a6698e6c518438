// The four scenes that the scripts name, built in code in place of the engine's scene files. Each
// object is named after the field that refers to it; the art is blank placeholder sprites.
using System.Reflection;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Step runs a builder when a load of its name is pending, so registering must come before that
    /// Step; a name never registered here makes the Step throw on the dictionary lookup.
    /// </summary>
    public static void Register()
    {
        Add("MainMenu", MainMenu);
        Add("Gameplay", Gameplay);
        Add("Highscores", Highscores);
        Add("Options", () => Build<OptionsControllerScript>());
    }

    /// <summary>
    /// Registering a name again replaces its builder; the name prints before the build runs.
    /// </summary>
    static void Add(string name, Action build) => SceneManager.Register(name, () =>
    {
        Console.WriteLine($"scene: {name}");
        build();
    });

    /// <summary>
    /// MusicController, HighScoreService and AdManager are roots, and the next load removes every
    /// root not marked kept. Awake runs for all of them only after this build returns, so the
    /// scripts see the whole scene.
    /// </summary>
    static void MainMenu()
    {
        Build<MainMenuControllerScript>();

        // What the scripts expect from the first scene and keep across loads.
        var music = new GameObject("MusicController");
        Child<AudioSource>("MenuMusic", music);
        Child<AudioSource>("GameplayMusic", music);
        music.AddComponent<MusicController>();
        new GameObject("HighScoreService").AddComponent<HighScoreService>();
        new GameObject("AdManager").AddComponent<AdManagerScript>();
    }

    static void Gameplay()
    {
        var game = Build<GameControllerScript>();
        game.GiveChange = true;

        // Build gives these fields only their own component, so each object gets its Animator
        // here.
        foreach (var animated in new[] { game.changePanel, game.tillPanel, game.facePanel, game.instructionsText.gameObject, game.statusText.gameObject })
        {
            animated.AddComponent<Animator>();
        }
        // Under its panel the face is hidden along with it, since activeInHierarchy follows the
        // parent chain.
        game.face.AddComponent<SpriteRenderer>();
        game.face.transform.SetParent(game.facePanel.transform);
        foreach (var part in new Component[] { game.playAgainButton, game.usernameInput, game.newHighScoreText, game.highScoreText })
        {
            part.transform.SetParent(game.gameOverPanel.transform);
        }
        // Inactive objects and their children are skipped by FindObjectsOfType, GameObject.Find
        // and the screen, so their scripts get no Start or Update.
        foreach (var hidden in new[] { game.gameOverPanel, game.okButton.gameObject, game.facePanel, game.iceCreamPanel })
        {
            hidden.SetActive(false);
        }

        // A clone copies activeSelf but not the inactive holder, so it is active and prints its
        // shared sprite's name, e.g. iceCreamFlavourMintPrefab(Clone): iceCreamFlavourMintPrefab.
        foreach (var prefab in new[] { game.iceCreamBaseConePrefab, game.iceCreamBaseCupPrefab, game.iceCreamFlavourVanillaPrefab,
            game.iceCreamFlavourStrawberryPrefab, game.iceCreamFlavourBananaPrefab, game.iceCreamFlavourChocolatePrefab, game.iceCreamFlavourMintPrefab,
            game.iceCreamToppingFlakePrefab, game.iceCreamToppingChocolateChipsPrefab, game.iceCreamToppingSprinklesPrefab })
        {
            prefab.AddComponent<SpriteRenderer>().sprite = new Sprite { name = prefab.name };
        }
        foreach (var piece in new[] { game.NoteToGivePrefab, game.CoinGoldToGivePrefab, game.CoinSilverToGivePrefab, game.CoinBronzeToGivePrefab })
        {
            Child<Text>("Label", piece);
            Child<Text>("Count", piece);
        }

        game.changePanel.AddComponent<ChangePanelScript>().ReceiveMoneyButton = game.ReceiveMoneyButton;
        // The GiveChange clip ends by handing the change over, as its animation event does in the engine.
        game.changePanel.GetComponent<Animator>().AddEvent("GiveChange", 0.5f, "ChangeGiven");
    }

    static void Highscores()
    {
        var screen = Build<HighscoresControllerScript>();

        // Instantiated score rows copy this Image and the three named texts.
        screen.scoreEntryPrefab.AddComponent<Image>();
        foreach (var column in new[] { "Number", "Name", "Score" })
        {
            Child<Text>(column, screen.scoreEntryPrefab);
        }
        var links = new GameObject("Links");
        foreach (var link in new[] { screen.monthLink, screen.allTimeLink })
        {
            link.AddComponent<Text>();
            link.transform.SetParent(links.transform);
        }
    }

    /// <summary>
    /// The controller and, for each field the engine would serialize (public or [SerializeField]),
    /// an object named after it with the field's component; prefabs lie under an inactive holder,
    /// out of play, and an array holds two.
    /// </summary>
    static T Build<T>() where T : MonoBehaviour
    {
        // Each build makes a fresh holder, a root that is not kept, so the next load removes it
        // with its prefabs.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var script = new GameObject(typeof(T).Name).AddComponent<T>();
        // This lookup returns no private fields declared on base classes, so those are never
        // filled.
        foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            // A public int or string keeps its value, and a private Text without [SerializeField]
            // stays null.
            if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                field.SetValue(script, Make(field.FieldType, field.Name, field.Name.EndsWith("Prefab") ? prefabs : null));
            }
        }
        return script;
    }

    static object Make(Type type, string name, GameObject parent)
    {
        // An array always gets two elements named by index, e.g. a Button[] field named buttons
        // gives buttons[0] and buttons[1], each made by these same rules.
        if (type.IsArray)
        {
            var items = Array.CreateInstance(type.GetElementType(), 2);
            for (int i = 0; i < items.Length; i++)
            {
                items.SetValue(Make(type.GetElementType(), $"{name}[{i}]", parent), i);
            }
            return items;
        }
        if (type == typeof(Sprite))
        {
            return new Sprite { name = name };
        }

        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        if (type == typeof(GameObject))
        {
            return gameObject;
        }
        // Button.image looks up an Image on the same object, so one is added first.
        if (type == typeof(Button))
        {
            gameObject.AddComponent<Image>();
        }
        // Any other type must be a component with a parameterless constructor, or this throws.
        return gameObject.AddComponent(type);
    }

    static T Child<T>(string name, GameObject parent) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }
}
