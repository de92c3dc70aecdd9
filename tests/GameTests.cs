/*
 * Drives the ring game end to end through the Host in example/. Each test loads a level, advances
 * time a frame or a number of seconds at a time, sends commands such as "click Type.Method", "esc"
 * or a tap, and then checks scene objects, PlayerPrefs and the console text the game prints. The
 * constructor and Dispose wrap every test so that saved preferences, the ad state and console
 * capture start fresh. Parallel runs are turned off because the tests share static state:
 * Console.Out, PlayerPrefs and the current GameManager.
 */
using System.Diagnostics;
using GoogleMobileAds.Api;
using Prime31;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene afresh through the host in example/, which does the engine's part.
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the game writes to the console during one test, so tests can look for
    /// lines such as "Sound: fail" or "Interstitial ad shown".
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Keeps the real console writer so Dispose can restore it. Otherwise later tests would keep
    /// writing into this test's buffer.
    /// </summary>
    readonly TextWriter console = Console.Out;

    /// <summary>
    /// Clears the saved score, no-ads flag and volume, and closes any ad left open by an earlier
    /// test, so MoreGamesShown starts false.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        CustomMoreGames.instance.CloseAd();
        Console.SetOut(output);
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>
    /// Always reads the current instance. After a scene reload it is a different object, which is
    /// why one test keeps the old one only to compare.
    /// </summary>
    static GameManager Game => GameManager.gameManagerInstance;

    /// <summary>
    /// Waits one frame after loading so the new scene gets its first update before the test looks
    /// at it.
    /// </summary>
    static void Start(int level)
    {
        Host.Load(level);
        Host.Wait(Host.FrameTime);
    }

    /// <summary>
    /// True only if every name is found by GameObject.Find. Hidden, below, needs none of them to be
    /// found.
    /// </summary>
    static bool Shown(params string[] names) => names.All(n => GameObject.Find(n) != null);

    static bool Hidden(params string[] names) => names.All(n => GameObject.Find(n) == null);

    /// <summary>
    /// Polls for up to 100 frames until the sliding ring is near the stick at the origin by the x+z
    /// distance. For example, x=0.1 and z=0.05 give 0.15, which is under 0.2, so the loop taps. If
    /// the ring never gets that close, the tap happens anyway and the assertion fails.
    /// </summary>
    static void Land()
    {
        for (int i = 0; i < 100; i++)
        {
            var p = Host.SlidingRing().position;
            if (Math.Abs(p.x) + Math.Abs(p.z) < 0.2f)
            {
                break;
            }
            Host.Wait(Host.FrameTime);
        }
        Assert.Equal("The ring lands on the stick.", Host.Tap());
    }

    /// <summary>
    /// Waits 0.2 s before tapping and expects the ring to be off the stick by then.
    /// </summary>
    static void Miss()
    {
        Host.Wait(0.2f);
        Assert.Equal("The ring misses the stick and falls onto the plane.", Host.Tap());
    }

    [Fact]
    public void PlayLoadsTheGame()
    {
        Start(0);
        Host.Run("click Play.PlayClick");
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void MenuBackKeyTogglesMoreGamesPanelAndClosesTheAd()
    {
        Start(0);
        Host.Run("esc");
        Assert.True(Shown("MoreGamesPanel", "BlackTransferentPanel"));
        Host.Run("esc");
        Host.Wait(0.5f);
        Assert.True(Hidden("MoreGamesPanel", "BlackTransferentPanel"));
        Host.Run("esc");
        Host.Run("click More_Games.MoreOk");
        Host.Wait(0.5f);
        Assert.True(Hidden("MoreGamesPanel", "BlackTransferentPanel"));
        Assert.True(CustomMoreGames.instance.MoreGamesShown);
        Host.Run("esc");
        Assert.False(CustomMoreGames.instance.MoreGamesShown);
    }

    [Fact]
    public void MoreCloseEndsTheProgram()
    {
        // Runs the example program as its own process because the command under test has to end
        // the program. The commands are fed on standard input.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var process = Process.Start(start);
        process.StandardInput.Write("esc\nclick More_Games.MoreClose\nclick Play.PlayClick\ntap\n");
        // Closing standard input marks the end of the commands.
        process.StandardInput.Close();
        // Reads all output before WaitForExit so the child cannot block on a full output pipe.
        var lines = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        process.WaitForExit();
        // Exactly two lines means nothing was printed for the commands after MoreClose. The last
        // line lists the panels that were still open.
        Assert.Equal(2, lines.Length);
        Assert.Contains("panels: BlackTransferentPanel, MoreGamesPanel", lines[1]);
    }

    [Fact]
    public void MenuInfoAndRateUsPanelsOpenAndClose()
    {
        Start(0);
        Host.Run("click More_Games.InfoPanelAcive");
        Assert.True(Shown("infoPanel", "BlackTransferentPanel"));
        Host.Run("click More_Games.InfoPanelInActive");
        // Waits before checking so the panel's delayed closing has finished.
        Host.Wait(0.5f);
        Assert.True(Hidden("infoPanel", "BlackTransferentPanel"));
        Host.Run("click More_Games.InfoPanelAcive");
        Host.Run("esc");
        Host.Wait(0.5f);
        // Esc with the info panel open closes it and does not open the More Games panel.
        Assert.True(Hidden("infoPanel", "BlackTransferentPanel", "MoreGamesPanel"));
        Host.Run("click More_Games.ShowRateUs");
        Assert.True(Shown("rateUsPanel", "BlackTransferentPanel"));
        Host.Run("esc");
        Host.Wait(0.5f);
        Assert.True(Hidden("rateUsPanel", "BlackTransferentPanel", "MoreGamesPanel"));
        Host.Run("click More_Games.ShowRateUs");
        Host.Run("click More_Games.CloseRateUsPanel");
        Host.Wait(0.5f);
        Assert.True(Hidden("rateUsPanel", "BlackTransferentPanel"));
    }

    [Fact]
    public void PendulumSwingsAboutZBetweenPlusAndMinusAngle()
    {
        Start(0);
        var angles = new List<float>();
        // Samples 200 frames. The extremes must reach roughly ±20 degrees, allowing 0.01 of
        // overshoot.
        for (int i = 0; i < 200; i++)
        {
            Host.Wait(Host.FrameTime);
            angles.Add(Host.PendulumAngle());
        }
        Assert.InRange(angles.Max(), 19.5f, 20.01f);
        Assert.InRange(angles.Min(), -20.01f, -19.5f);
    }

    [Fact]
    public void RingOverTheStickLandsScoresAndBringsTheNextRing()
    {
        Start(1);
        Land();
        Assert.Equal("1", Game.scoreText.text);
        Assert.Equal(1.37f, Game.lastStick.transform.localScale.y, 3);
        var next = Game.pooledObjects[0];
        Assert.True(next.activeSelf);
        // The first new ring appears at z = -2, checked to zero decimals, and then slides along z
        // while x stays 0. The second ring appears at x = 2 and slides along x, so the axis
        // alternates between rings.
        Assert.Equal(-2, next.transform.position.z, 0);
        Assert.Same(Game.textureArray[1], next.GetComponent<Renderer>().material.mainTexture);
        Host.Wait(0.1f);
        Assert.Equal(0, next.transform.position.x);
        Assert.NotEqual(-2, next.transform.position.z, 1);
        // After 2 s the camera has risen to y 4.35, checked to three decimals.
        Host.Wait(2);
        Assert.Equal(4.35f, Camera.main.transform.position.y, 3);

        Land();
        next = Game.pooledObjects[1];
        Assert.Equal(2, next.transform.position.x, 0);
        Assert.Same(Game.textureArray[2], next.GetComponent<Renderer>().material.mainTexture);
        Host.Wait(0.1f);
        Assert.Equal(0, next.transform.position.z);
        Assert.NotEqual(2, next.transform.position.x, 1);
    }

    [Fact]
    public void RingOffTheStickEndsTheGameWithHighScoreAndInterstitial()
    {
        Start(1);
        Land();
        var ring = Game.pooledObjects[0];
        Miss();
        Assert.Contains("Sound: fail", output.ToString());
        // UnityEngine.Object equality reports a destroyed object as null, so this shows the missed
        // ring was destroyed, not just hidden.
        Assert.True(ring == null);
        Assert.True(Shown("GameOverPanel", "BlackTransferentPanel", "GameOverScrollview"));
        Assert.Equal("High Score : 1", Game.BestScoreText.text);
        Assert.Equal("Score : 1", Game.CurrentScoreText.text);
        // The interstitial is not shown at once but only within the following second.
        Assert.DoesNotContain("Interstitial ad shown", output.ToString());
        Host.Wait(1);
        Assert.Contains("Interstitial ad shown", output.ToString());

        // Button 2 restarts the level. The high score stays 1 while the new score is 0.
        Host.Run("click GameManager.CloseGameOver 2");
        Host.Wait(0.2f);
        Miss();
        Assert.Equal("High Score : 1", Game.BestScoreText.text);
        Assert.Equal("Score : 0", Game.CurrentScoreText.text);

        // With the no-ads flag saved before the restart, the NoAds button is gone and no
        // interstitial appears even after 1.5 s.
        PlayerPrefs.SetInt("RingsNOADS", 1);
        Host.Run("click GameManager.CloseGameOver 2");
        Host.Wait(0.2f);
        Assert.True(Hidden("NoAdsButton"));
        // Clears the captured text so the earlier interstitial line does not count.
        output.GetStringBuilder().Clear();
        Miss();
        Host.Wait(1.5f);
        Assert.DoesNotContain("Interstitial ad shown", output.ToString());
    }

    [Fact]
    public void PoolRecyclesRingsUnderAPlaneAtTwentyAndThirty()
    {
        Start(1);
        for (int i = 0; i < 20; i++)
        {
            Land();
        }
        // After 20 landings ring 10 sits at the first plane's height, with the collision plane 0.5
        // below it. Rings 0 to 10 are recycled and the rest are still active.
        var rings = Game.pooledObjects;
        Assert.Equal(rings[10].transform.position.y, Game.planePrefab.transform.position.y);
        Assert.Equal(Game.planePrefab.transform.position.y - 0.5f, Game.collisionPlane.transform.position.y, 3);
        Assert.All(rings.Take(11), Recycled);
        Assert.All(rings.Skip(11), r => Assert.True(r.activeSelf));

        for (int i = 0; i < 10; i++)
        {
            Land();
        }
        // After 30 landings ring 0 sits at the second plane's height. Rings 11 and up are now
        // recycled while rings 0 to 9 are back in use.
        Assert.Equal(rings[0].transform.position.y, Game.planePrefab2.transform.position.y);
        Assert.Equal(Game.planePrefab2.transform.position.y - 0.5f, Game.collisionPlane.transform.position.y, 3);
        Assert.All(rings.Skip(11), Recycled);
        Assert.All(rings.Take(10), r => Assert.True(r.activeSelf));
    }

    /// <summary>
    /// A recycled ring must be inactive with both collider flags cleared, so its reuse does not
    /// start with a stale trigger.
    /// </summary>
    static void Recycled(GameObject ring)
    {
        Assert.False(ring.activeSelf);
        Assert.False(ring.GetComponentsInChildren<BottonCollider>()[0].triggered);
        Assert.False(ring.GetComponentsInChildren<InsideCollider>()[0].triggeredInside);
    }

    [Fact]
    public void GameOverButtonsGoToTheMenuOrAgain()
    {
        Start(1);
        Miss();
        // Button 1 goes to the menu and records that the player came from the play scene.
        Host.Run("click GameManager.CloseGameOver 1");
        Host.Wait(0.2f);
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("RingsCameFromPlayScene"));

        Start(1);
        Land();
        // Kept only to show that the restart builds a new GameManager.
        var old = Game;
        Miss();
        Host.Run("click GameManager.CloseGameOver 2");
        Host.Wait(0.2f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotSame(old, Game);
        Assert.Equal("0", Game.scoreText.text);

        Miss();
        Host.Run("click GameManager.GameStart");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void GameBackKeyGoesToTheMenuOrClosesRateUs()
    {
        Start(1);
        // Esc during play goes straight to the menu and sets the same flag as button 1.
        Host.Run("esc");
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(1, PlayerPrefs.GetInt("RingsCameFromPlayScene"));

        Start(1);
        Miss();
        Host.Run("click GameManager.ShowRateUs");
        Assert.True(Shown("rateUs"));
        Host.Run("esc");
        Host.Wait(0.5f);
        Assert.True(Hidden("rateUs", "BlackTransferentPanel"));
        Assert.True(Shown("GameOverScrollview"));
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWhenPaid()
    {
        Start(1);
        Host.Run("click InApp_NoAds.NoAds");
        // A click without a recorded payment leaves the flag at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("RingsNOADS"));
        GoogleIAB.markPaidByTest("com.outthinking.ringgame.noads");
        Host.Run("click InApp_NoAds.NoAds");
        Assert.Equal(1, PlayerPrefs.GetInt("RingsNOADS"));
        Assert.Contains("consumePurchaseSucceededEvent", output.ToString());
    }

    [Fact]
    public void VolumeTwoMutesSound()
    {
        Start(1);
        // Three plays with VolumeRings unset, 1 and 2 must print "Sound: ding" twice. Splitting
        // text with two matches gives three pieces, so the count is 3 - 1 = 2.
        var clip = new AudioClip { name = "ding" };
        Game.PlaySound(clip);
        PlayerPrefs.SetInt("VolumeRings", 1);
        Game.PlaySound(clip);
        PlayerPrefs.SetInt("VolumeRings", 2);
        Game.PlaySound(clip);
        Assert.Equal(2, output.ToString().Split("Sound: ding").Length - 1);
    }

    [Fact]
    public void AdRequestCarriesItsTargeting()
    {
        Start(1);
        var request = Game.createAdRequest();
        // The request must carry the simulator and one fixed device as test devices, plus the
        // keyword, gender, birthday, child flag and background colour extra.
        Assert.Equal(new[] { AdRequest.TestDeviceSimulator, "0123456789ABCDEF0123456789ABCDEF" }, request.TestDevices);
        Assert.Equal(new[] { "game" }, request.Keywords);
        Assert.Equal(Gender.Male, request.Gender);
        Assert.Equal(new DateTime(1985, 1, 1), request.Birthday);
        Assert.False(request.ChildDirectedTreatment);
        Assert.Equal("9B30FF", request.Extras["color_bg"]);
    }

    [Fact]
    public void MoreGamesButtonInTheGameShowsMoreGames()
    {
        Start(1);
        Host.Run("click More_Games.OnMoreClicked");
        Assert.True(CustomMoreGames.instance.MoreGamesShown);
    }

    [Fact]
    public void PoolHandsOutInactiveRefillsDestroyedAndGrows()
    {
        Start(1);
        // With every object inactive the pool hands out index 0. After all are activated and index
        // 3 is destroyed, the next call puts a fresh inactive object at index 3. With all active
        // again it grows by appending index 20, so the pool began with 20. With willGrow off it
        // returns null.
        var pool = GameObject.Find("GameManager").GetComponent<ObjectPoolScript>();
        Assert.Same(pool.pooledObjects[0], pool.GetPooledObject());
        pool.pooledObjects.ForEach(o => o.SetActive(true));
        Object.Destroy(pool.pooledObjects[3]);
        var refill = pool.GetPooledObject();
        Assert.Same(pool.pooledObjects[3], refill);
        Assert.False(refill.activeSelf);
        refill.SetActive(true);
        var grown = pool.GetPooledObject();
        Assert.Same(pool.pooledObjects[20], grown);
        pool.willGrow = false;
        Assert.Null(pool.GetPooledObject());
    }

    [Fact]
    public void BottomColliderScoresOnlyOnceAndOnlyAroundTheStick()
    {
        Start(1);
        var bottom = Host.SlidingRing().gameObject.GetComponentsInChildren<BottonCollider>()[0];
        var top = Game.staticRing3.GetComponentsInChildren<Collider>()[0];
        // The first trigger sets triggered but does not score, because insideColision is false.
        bottom.gameObject.SendMessage("OnTriggerEnter", top);
        Assert.True(bottom.triggered);
        Assert.Equal(0, Game.count);
        Game.insideColision = true;
        // Even with insideColision set, the second trigger does not score because triggered is
        // already set.
        bottom.gameObject.SendMessage("OnTriggerEnter", top);
        Assert.Equal(0, Game.count);
    }
}
