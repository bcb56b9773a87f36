// The host example: it does the engine's part that the scene files would, creating each scene's
// objects in code with the components of src/ on the engine stand-in (stubs/UnityEngine), and plays
// them from commands typed one a line.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Used as the layer of the three line objects and, as the bit 1 &lt;&lt; 8 = 256, as the
    /// holder's drop mask, so the raycast finds line drop boxes and not customers on layer 0.
    /// </summary>
    private const int LinesLayer = 8;

    public static void Main()
    {
        // Makes the invariant culture the default for every thread, so numbers that the scripts
        // turn into text, such as the cash on the HUD, print with a dot whatever the machine's
        // locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Start("Splash");
        string line;
        // Reading stops at the end of input, or as soon as a script has called Application.Quit,
        // which sets Engine.Quit.
        while(!Engine.Quit && (line = System.Console.ReadLine()) != null)
        {
            Do(line);
        }
    }

    public static void Start(string scene)
    {
        // The builders are registered again on each call, keyed by the names the scripts pass to
        // SceneManager.LoadScene, the game scene being "main"; Engine.Start then destroys every
        // object, kept ones too, before building the named scene.
        Engine.Scenes["Splash"] = Splash;
        Engine.Scenes["Initial"] = Initial;
        Engine.Scenes["main"] = Game;
        Engine.Scenes["Ending"] = Ending;
        Engine.Start(scene);
    }

    /// <summary>
    /// Runs one typed command: wait S, click NAME, down X Y, move X Y, up, show.
    /// </summary>
    public static void Do(string command)
    {
        string[] words = command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch(words.Length == 0 ? "" : words[0])
            {
                case "": break;
                case "wait":
                    for(int i = (int) System.Math.Round(Number(words[1]) / Time.deltaTime); i > 0 && !Engine.Quit; i--)
                    {
                        Engine.Frame();
                    }
                    break;
                case "click": Click(words[1]); break;
                case "down":
                case "move":
                    // The typed world point is mapped to screen pixels through the main camera, so
                    // a script that maps Input.mousePosition back gets the typed point; with the
                    // camera at the origin, world (1, 2) becomes pixel (460, 420). Down and move
                    // act alike: scripts see a press only on the first held frame after a released
                    // one.
                    Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0));
                    Input.Held = true;
                    Engine.Frame();
                    break;
                case "up":
                    Input.Held = false;
                    Engine.Frame();
                    break;
                case "show": Show(); break;
                default: System.Console.WriteLine("unknown command: " + command); break;
            }
        } catch(System.Exception e) when(e is System.FormatException || e is System.IndexOutOfRangeException) {
            System.Console.WriteLine("cannot read: " + command);
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A frame with the mouse going down, then one with it going up, where the button acts.
    /// </summary>
    private static void Click(string name)
    {
        // Buttons are matched by their object's name, the first live one winning; a scene switch
        // asked for in onClick takes effect at the end of the frame that follows it.
        Button button = System.Array.Find(Object.FindObjectsOfType<Button>(), b => b.name == name);
        if(button == null)
        {
            System.Console.WriteLine("no button " + name + " here");
            return;
        }
        Input.Held = true;
        Engine.Frame();
        Input.Held = false;
        button.onClick();
        Engine.Frame();
    }

    private static void Show()
    {
        System.Console.WriteLine("scene " + Engine.SceneName);
        foreach(Text text in Object.FindObjectsOfType<Text>())
        {
            System.Console.WriteLine("text " + text.name + ": " + text.text);
        }
        foreach(RawImage image in Object.FindObjectsOfType<RawImage>())
        {
            System.Console.WriteLine("image " + image.name + (image.enabled ? ": shown" : ": hidden"));
        }
        foreach(SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if(sprite.enabled)
            {
                System.Console.WriteLine("sprite " + sprite.name + " at " + sprite.transform.position);
            }
        }
        // The implicit bool test counts a destroyed sound manager or source as absent, and the
        // clip name is printed only while its source is playing.
        AudioSource music = SoundManager.instance ? SoundManager.instance.musicSource : null;
        System.Console.WriteLine("music " + (music && music.isPlaying ? music.clip.name : "none"));
    }

    private static void Splash()
    {
        View();
        Sounds();
        new GameObject("Splash").AddComponent<SplashscreenLogic>().SplashscreenTime = 2;
    }

    private static void Initial()
    {
        View();
        Sounds();
        InitialLogic title = new GameObject("Title").AddComponent<InitialLogic>();
        title.music = new AudioClip("title-music");
        title.BackgroundImg = new GameObject("Background").AddComponent<RawImage>();
        title.CreditsImg = new GameObject("CreditsImage").AddComponent<RawImage>();
        Press("Play", title.Play);
        Press("Credits", title.Credits);
        Press("Exit", title.Exit);
    }

    private static void Game()
    {
        Camera camera = View();
        Sounds();
        new GameObject("ScoreManager").AddComponent<ScoreManager>();
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.music = new AudioClip("game-music");
        game.TimerText = Label("TimerText");
        game.RemainingText = Label("RemainingText");
        game.MoneyText = Label("MoneyText");
        game.RemainingLives = 3;

        GameObject manager = new GameObject("Manager");
        ShopManager shop = manager.AddComponent<ShopManager>();
        shop.ShopEnteringObject = Place("Entrance", -9, -4);
        shop.SpawnPeriod = 2.5f;
        shop.SpawnPeriodDecrement = 0.0005f;
        shop.CustomerPrefab = Customer();
        shop.PreviousWaypointsObj = new[] { Place("Waypoint0", -6, -4), Place("Waypoint1", -3, -4), Place("Waypoint2", -1, 0) };
        shop.productHandler = manager.AddComponent<ProductHandler>();
        shop.productHandler.possibleProducts = new[] { Product("Apple", 2, 10, 60), Product("Television", 4, 30, 50) };
        shop.Lines = new GameObject[3];
        for(int i = 0; i < shop.Lines.Length; i++)
        {
            GameObject line = Place("Line" + i, 6, 3 - 3 * i);
            line.layer = LinesLayer;
            LineManager lineManager = line.AddComponent<LineManager>();
            lineManager.lineIndex = i;
            lineManager.maxLineSize = 4;
            lineManager.lineOffset = 1.5f;
            lineManager.ServicePeriod = 1;
            lineManager.ServiceValue = 1;
            lineManager.holderRenderer = line.AddComponent<SpriteRenderer>();
            lineManager.holderRenderer.sprite = new Sprite("line-marker");
            // The box is 4 × 1.5 = 6 units wide, shifted left by 2.25, so for a line at x 6 it
            // spans x 0.75 to 6.75 and one unit above and below the line; it is sized from these
            // literals, not from maxLineSize or lineOffset.
            BoxCollider2D drop = line.AddComponent<BoxCollider2D>();
            drop.size = new Vector2(4 * 1.5f, 2);
            drop.offset = new Vector2(-1.5f * 1.5f, 0);
            shop.Lines[i] = line;
        }

        Holder holder = new GameObject("Holder").AddComponent<Holder>();
        holder.Cam = camera;
        holder.ZOrderToHold = -1;
        holder.DropLayerMask = 1 << LinesLayer;
    }

    private static void Ending()
    {
        View();
        Sounds();
        EndingLogic ending = new GameObject("Ending").AddComponent<EndingLogic>();
        ending.ScoreText = Label("ScoreText");
        ending.MoneyText = Label("MoneyText");
        Press("Back", ending.Back);
    }

    private static GameObject Customer()
    {
        GameObject customer = new GameObject("Customer");
        // The tests expect the prefab's Holdable to keep these angles and change only z.
        customer.transform.eulerAngles = new Vector3(0, 180, 0);
        Person person = customer.AddComponent<Person>();
        person.Speed = 4;
        person.cashingClip = new AudioClip("cash");
        person.angryClip = new AudioClip("angry");
        person.baseValue = 5;
        person.checkingDelay = 0.5f;
        person.ServiceAmount = 1;
        person.CurrentPlace = -1;
        person.CurrentLine = -1;
        customer.AddComponent<Holdable>().HoldingHeight = 0.5f;
        customer.AddComponent<Animator>();
        customer.AddComponent<SpriteRenderer>().sprite = new Sprite("customer");
        customer.AddComponent<BoxCollider2D>().size = new Vector2(1, 1.5f);
        customer.AddComponent<CustomerBehavior>();
        person.holdingPivot = new GameObject("HoldingPivot");
        person.holdingPivot.AddComponent<HoldingPivot>();
        // The parent setter keeps the world position, so the local offset is set after parenting
        // to make it relative to the customer.
        person.holdingPivot.transform.parent = customer.transform;
        person.holdingPivot.transform.localPosition = new Vector3(0.3f, 0.2f, -0.1f);
        // Called only once all parts and children exist, because it takes the root and its present
        // children out of the live list; after that the frame loop, searches and raycasts never
        // see them.
        Engine.MakePrefab(customer);
        return customer;
    }

    private static Product Product(string name, float workload, float money, int probability)
    {
        GameObject item = new GameObject(name);
        Product product = item.AddComponent<Product>();
        product.sprite = new Sprite(name.ToLowerInvariant());
        product.workload = workload;
        product.money = money;
        product.probability = probability;
        product.offset_random = new Vector3(0.1f, 0.1f, 0);
        product.rotation_random = new Vector3(0, 0, 15);
        item.AddComponent<SpriteRenderer>();
        // Kept out of the scene like the customer; ProductHandler holds the Product component of
        // each such object.
        Engine.MakePrefab(item);
        return product;
    }

    /// <summary>
    /// The sound player with its two sources; a copy from a later scene removes itself.
    /// </summary>
    private static void Sounds()
    {
        GameObject player = new GameObject("SoundManager");
        SoundManager sound = player.AddComponent<SoundManager>();
        sound.efxSource = Place("Effects", 0, 0).AddComponent<AudioSource>();
        sound.musicSource = Place("Music", 0, 0).AddComponent<AudioSource>();
        sound.efxSource.transform.parent = player.transform;
        sound.musicSource.transform.parent = player.transform;
    }

    private static Camera View()
    {
        return Place("Main Camera", 0, 0, -10).AddComponent<Camera>();
    }

    private static GameObject Place(string name, float x, float y, float z = 0)
    {
        GameObject place = new GameObject(name);
        place.transform.position = new Vector3(x, y, z);
        return place;
    }

    private static Text Label(string name)
    {
        return new GameObject(name).AddComponent<Text>();
    }

    private static void Press(string name, System.Action onClick)
    {
        new GameObject(name).AddComponent<Button>().onClick = onClick;
    }
}
