using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its scene with the host's builders and runs the stand-in's frame loop, with
/// input typed as a user would.
/// </summary>
public class GameTests
{
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        System.Console.SetOut(output);
        // xUnit makes a new instance for each test, so the output is captured and the seed reset
        // before every one.
        Random.InitState(7);
    }

    [Fact]
    public void SplashLoadsTheTitleAfterItsTime()
    {
        Host.Start("Splash");
        // At 0.02 s a frame, 1.9 s is 95 frames and 0.2 s ten more, so the switch must fall
        // between 1.9 and 2.1 s.
        Do("wait 1.9");
        Assert.Equal("Splash", Engine.SceneName);
        Do("wait 0.2");
        Assert.Equal("Initial", Engine.SceneName);
    }

    [Fact]
    public void TitleTogglesCreditsPlaysAndExits()
    {
        Host.Start("Initial");
        RawImage credits = Find<RawImage>("CreditsImage");
        RawImage background = Find<RawImage>("Background");
        Do("click Credits");
        Assert.True(credits.enabled);
        Assert.False(background.enabled);
        // A press and release anywhere closes the credits picture again.
        Do("down 0 0", "up");
        Assert.False(credits.enabled);
        Assert.True(background.enabled);
        Do("click Play");
        Assert.Equal("main", Engine.SceneName);

        // Play has already loaded the game, so the title is built again to test Exit.
        Host.Start("Initial");
        Do("click Exit");
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void CustomerWalksInAndTakesAFreePlaceWithAProduct()
    {
        StartGame();
        Do("wait 1");
        Person customer = Customers().Single();
        GameObject[] waypoints = Find<ShopManager>("Manager").GetPreviousWaypointsObj();
        // Keeps the smallest distance to each waypoint seen on any frame; all below 0.1 shows the
        // customer passed through every waypoint, not just that it ended near one.
        float[] nearest = waypoints.Select(w => float.MaxValue).ToArray();
        Until(() =>
        {
            for(int i = 0; i < waypoints.Length; i++)
            {
                nearest[i] = System.Math.Min(nearest[i], Vector3.Distance(waypoints[i].transform.position, customer.transform.position));
            }
            return customer.CurrentLine != -1 && !customer.IsMoving;
        }, 8);
        Assert.All(nearest, distance => Assert.True(distance < 0.1f));
        LineManager line = Line(customer.CurrentLine);
        Assert.Equal(new[] { customer }, line.CurrentPersons);
        Assert.Equal(0, customer.GetPlace());
        Assert.True(Vector3.Distance(line.GetPlacePosition(0), customer.transform.position) < 0.1f);
        Assert.True(customer.hasProduct);
        Assert.True(ProductOf(customer));

        // However fast the period shrinks, customers keep coming at most every half second.
        Find<ShopManager>("Manager").SpawnPeriodDecrement = 0.1f;
        Do("wait 3");
        int before = Customers().Length;
        Do("wait 1");
        Assert.InRange(Customers().Length - before, 1, 3);
    }

    [Fact]
    public void FrontCustomerIsServedOnThePeriodPaidAndTheOthersMoveUp()
    {
        StartGame();
        OnlyLineZero();
        LineManager line = Line(0);
        GameManager game = Find<GameManager>("GameManager");
        line.ServiceValue = 0;
        Until(() => line.CurrentPersons.Count == 2 && !line.CurrentPersons[1].IsMoving, 15);
        Person front = line.CurrentPersons[0];
        Person next = line.CurrentPersons[1];
        // The expected pay is the carried product's money, or the base value when there is no
        // product.
        float pay = ProductOf(front) ? ProductOf(front).money : front.baseValue;
        float workload = front.ServiceAmount;

        line.ServiceValue = 1;
        Do("wait 1");
        // After 50 frames at one service a second, exactly one unit of work is done.
        Assert.Equal(workload - 1, front.ServiceAmount);
        // !front turns true once the customer's object is destroyed, because a destroyed Object
        // converts to false.
        Until(() => !front, 10);
        Assert.Equal(pay, game.Money);
        Assert.Equal(next, line.CurrentPersons[0]);
        Assert.Equal(0, next.GetPlace());
        Assert.Contains("sound: Effects plays cash once", output.ToString());
        Do("wait 1");
        Assert.True(Vector3.Distance(line.GetPlacePosition(0), next.transform.position) < 0.1f);
    }

    [Fact]
    public void CustomerFindingEveryLineFullWalksBackOutAndCostsALife()
    {
        StartGame();
        for(int i = 0; i < 3; i++)
        {
            // With one place per line and no service, three customers fill the lines and the
            // fourth, spawned on the 1 s period, finds every line full.
            Line(i).maxLineSize = 1;
            Line(i).ServiceValue = 0;
        }
        Find<ShopManager>("Manager").SpawnPeriod = 1;
        Until(() => Customers().Length == 4, 5);
        Person fourth = Customers()[3];
        Until(() => !fourth, 15);
        Do("wait 0.1");
        Assert.Equal(-1, fourth.GetLine());
        Assert.True(Vector3.Distance(GameObject.Find("Waypoint0").transform.position, fourth.transform.position) < 0.1f);
        Assert.All(new[] { 0, 1, 2 }, i => Assert.Single(Line(i).CurrentPersons));
        // One customer walked out, so lives go from 3 to 2.
        Assert.Equal("Remaining: 2", Find<Text>("RemainingText").text);
    }

    [Fact]
    public void DraggedCustomerJoinsAnotherLineAndOnlyThoseBehindMoveUp()
    {
        StartGame();
        OnlyLineZero();
        LineManager first = Line(0);
        LineManager other = Line(2);
        first.ServiceValue = 0;
        Until(() => first.CurrentPersons.Count == 3 && !first.CurrentPersons[2].IsMoving, 20);
        Person front = first.CurrentPersons[0];
        Person middle = first.CurrentPersons[1];
        Person back = first.CurrentPersons[2];
        Line(1).maxLineSize = 4;
        other.maxLineSize = 4;
        Assert.All(Lines(), l => Assert.False(l.holderRenderer.enabled));

        Do("down 4.5 3", "move 4 -1", "move 3 -3");
        Assert.All(Lines(), l => Assert.True(l.holderRenderer.enabled));
        Do("up");
        Assert.All(Lines(), l => Assert.False(l.holderRenderer.enabled));
        Assert.Equal(new[] { front, back }, first.CurrentPersons);
        Assert.Equal(0, front.GetPlace());
        Assert.Equal(1, back.GetPlace());
        Assert.Equal(new[] { middle }, other.CurrentPersons);
        Assert.Equal(2, middle.GetLine());
        Do("wait 2");
        Assert.True(Vector3.Distance(first.GetPlacePosition(0), front.transform.position) < 0.1f);
        Assert.True(Vector3.Distance(first.GetPlacePosition(1), back.transform.position) < 0.1f);
        Assert.True(Vector3.Distance(other.GetPlacePosition(0), middle.transform.position) < 0.1f);
    }

    [Fact]
    public void CustomerDroppedOnAFullLineOrOutsideAnyLineWalksOut()
    {
        StartGame();
        OnlyLineZero();
        LineManager line = Line(0);
        line.ServiceValue = 0;
        Until(() => line.CurrentPersons.Count == 2 && !line.CurrentPersons[1].IsMoving, 15);
        Person onFull = line.CurrentPersons[0];
        Person outside = line.CurrentPersons[1];

        Do("down 6 3", "move 6 0", "up");
        Assert.True(onFull.isLeaving);
        Assert.Equal(-1, onFull.GetLine());
        // At x -3 the point lies left of every drop box's 0.75 edge; the customer is expected to
        // start leaving within 0.6 s of the drop, but not at once.
        Do("wait 1", "down 6 3", "move -3 3", "up");
        Assert.DoesNotContain(outside, line.CurrentPersons);
        Assert.False(outside.isLeaving);
        Do("wait 0.6");
        Assert.True(outside.isLeaving);
        Until(() => !onFull && !outside, 10);
        Do("wait 0.1");
        // Two customers walked out: 3 - 2 = 1.
        Assert.Equal("Remaining: 1", Find<Text>("RemainingText").text);
        Assert.Contains("sound: Effects plays angry once", output.ToString());
    }

    [Fact]
    public void HudShowsTimeLivesAndCashAndGameOverKeepsTheScore()
    {
        StartGame();
        OnlyLineZero();
        GameManager game = Find<GameManager>("GameManager");
        Until(() => game.Money > 0, 15);
        float cash = game.Money;
        Line(0).maxLineSize = 0;
        Do("wait 0.1");
        // The timer text shows whole seconds of Engine.Now, so 7.46 s shows as "7".
        Assert.Equal(((int) Engine.Now).ToString(), Find<Text>("TimerText").text);
        Assert.Equal("Remaining: 3", Find<Text>("RemainingText").text);
        Assert.Equal("Cash: " + cash, Find<Text>("MoneyText").text);

        Until(() => Engine.SceneName == "Ending", 30);
        ScoreManager score = Find<ScoreManager>("ScoreManager");
        Assert.Equal(game.Timer, score.GetScore());
        Assert.Equal(game.Money, score.GetMoney());
    }

    [Fact]
    public void EndingShowsTheKeptScoreAndGoesBack()
    {
        StartGame();
        // 59.9 s is expected as "59 seconds" and 120.5 as "$120", both cut down rather than
        // rounded.
        Find<ScoreManager>("ScoreManager").SetScore(59.9f, 120.5f);
        SceneManager.LoadScene("Ending");
        Do("wait 0.1");
        Assert.Equal("59 seconds", Find<Text>("ScoreText").text);
        Assert.Equal("$120", Find<Text>("MoneyText").text);
        Do("click Back");
        Assert.Equal("Initial", Engine.SceneName);
    }

    [Fact]
    public void EachSceneMusicPlaysFromOneSoundManagerAndTheEndingStopsIt()
    {
        Host.Start("Splash");
        Do("wait 2.2");
        AudioSource music = SoundManager.instance.musicSource;
        Assert.True(music.isPlaying);
        Assert.Equal("title-music", music.clip.name);
        Do("click Play", "wait 0.1");
        Assert.Equal("game-music", music.clip.name);
        // The game scene built a second sound manager, yet only one is left.
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        SceneManager.LoadScene("Ending");
        Do("wait 0.1");
        // This is the same AudioSource as in the first scene, now stopped.
        Assert.False(music.isPlaying);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
    }

    [Fact]
    public void ProductRollsFavourEarlierEntriesAndCanAllFailLeavingBaseValue()
    {
        StartGame();
        ProductHandler handler = Find<ProductHandler>("Manager");
        Product[] products = handler.possibleProducts;
        products[0].probability = 100;
        Assert.Same(products[0], handler.GetRandomProduct());
        products[0].probability = 0;
        products[1].probability = 0;
        Assert.Null(handler.GetRandomProduct());

        // A customer spawned now rolls with both probabilities at 0, so it carries nothing and
        // pays only its base value.
        Do("wait 1");
        Person customer = Customers().Single();
        Assert.False(customer.hasProduct);
        Until(() => !customer, 15);
        Assert.Equal(customer.baseValue, Find<GameManager>("GameManager").Money);
    }

    [Fact]
    public void HeldCustomerTiltsTwentyDegreesAUnitSignedByDirection()
    {
        StartGame();
        Holdable holdable = Find<ShopManager>("Manager").CustomerPrefab.GetComponent<Holdable>();
        // Twenty degrees per unit: -0.5 in x gives -10 on z, and (0.3, 0.4), of length 0.5 with
        // positive x, gives +10.
        holdable.UpdateRotation(new Vector3(-0.5f, 0, 0));
        Assert.Equal(new Vector3(0, 180, -10), holdable.transform.eulerAngles);
        holdable.UpdateRotation(new Vector3(0.3f, 0.4f, 0));
        Assert.Equal(10, holdable.transform.eulerAngles.z, 3);
    }

    private static void StartGame()
    {
        Host.Start("main");
        // Five frames, so every script's Start has run before the test goes on.
        Do("wait 0.1");
    }

    /// <summary>
    /// Lines 1 and 2 count as full, so every customer takes line 0.
    /// </summary>
    private static void OnlyLineZero()
    {
        Line(1).maxLineSize = 0;
        Line(2).maxLineSize = 0;
    }

    private static void Do(params string[] commands)
    {
        foreach(string command in commands)
        {
            Host.Do(command);
        }
    }

    /// <summary>
    /// Runs frames until done holds, failing past the seconds given.
    /// </summary>
    private static void Until(System.Func<bool> done, float seconds)
    {
        // At most seconds / 0.02 frames run, 750 for 15 s; done is checked before each frame and
        // once more at the end.
        for(int i = 0; i < seconds / Time.deltaTime && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    private static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    private static LineManager Line(int index)
    {
        return Find<LineManager>("Line" + index);
    }

    private static LineManager[] Lines()
    {
        return Object.FindObjectsOfType<LineManager>();
    }

    private static Person[] Customers()
    {
        return Object.FindObjectsOfType<Person>();
    }

    private static Product ProductOf(Person customer)
    {
        // A customer's product is the Product whose object is parented to that customer.
        return Object.FindObjectsOfType<Product>().FirstOrDefault(p => p.transform.parent == customer.transform);
    }
}
