/*
 * Plays the game through GameHost command strings and checks the outcome in PlayerPrefs, in
 * GameHost's objects and in the screen text each command returns. The constructor points
 * PlayerPrefs at a fresh temporary file and clears the static flags, and Dispose deletes that
 * file. Start writes the saved values and then builds the scene, and Play runs commands in order.
 * The assembly attribute runs tests one at a time because they share static state: the prefs path,
 * the flags and the stubs' recording lists.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of ../shared/JOBS.md played through the Game scene that play/ builds, then the rules the jobs
/// rest on. Prefs live in a temporary file; the scripts' static flags start as a fresh start leaves them.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, so PlayerPrefs finds it, reads zero lines and starts
    /// each test with an empty dictionary.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    public GameTests()
    {
        // Setting path also drops the cached dictionary, so the previous test's values are not
        // read back.
        PlayerPrefs.path = prefs;
        BlocksManager.isFree = SpecialBall.isFree3 = PlayerRect.hasShot = WinGame.gameIsWon = Obstacle.gameOver = false;
        // played is a static list that only grows, so it is emptied here to keep one test's sounds
        // out of the next one's screens.
        AudioSource.played.Clear();
    }

    public void Dispose() => File.Delete(prefs);

    /// <summary>
    /// Each SetInt rewrites the whole file at once, so every saved value is on disk before
    /// GameHost.Start reads it. The file is not reset between calls, so a second Start in one test
    /// keeps the earlier values unless they are overwritten.
    /// </summary>
    static void Start(params (string key, int value)[] saved)
    {
        foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
        GameHost.Start();
    }

    /// <summary>
    /// The tower keys are written after the caller's, so they win on a duplicate key. For example,
    /// StartWithTower(12, 5) saves setup 1, blocksSize 12 and goldBlockRand 5.
    /// </summary>
    static void StartWithTower(int size, int goldEvery, params (string key, int value)[] saved) =>
        Start(saved.Concat(new[] { ("saveCurrentBlocksSetup", 1), ("blocksSize", size), ("goldBlockRand", goldEvery) }).ToArray());

    /// <summary>
    /// The screens are joined with newlines, so Contains matches text from any command in the
    /// sequence.
    /// </summary>
    static string Play(params string[] commands) => string.Join("\n", commands.Select(GameHost.Command));

    /// <summary>
    /// Gives the index of the first active variant, or -1 when none is active.
    /// </summary>
    static int Shown(GameObject[] variants) => Array.FindIndex(variants, o => o.activeSelf);

    static float HolderY => GameHost.blocks.blocksHolder.position.y;

    [Fact]
    public void LevelSetupShowsLevelOneHintOnceAndOneVariantPerRing()
    {
        Start();
        Assert.Equal("Level: 1", GameHost.field.levelText.text);
        Assert.True(GameHost.field.tap_to_shoot_button.activeSelf);
        Assert.Single(GameHost.field.archChildren1, o => o.activeSelf);
        Assert.Equal(Shown(GameHost.field.archChildren1), Shown(GameHost.field.archChildren2));
        Assert.Equal(-1, Shown(GameHost.field.outerObsChildren));
        // The second load checks that the level-one hint does not come back.
        Play("next");
        Assert.False(GameHost.field.tap_to_shoot_button.activeSelf);
    }

    [Fact]
    public void LevelBandsAndVariantFallBacks()
    {
        // Saved flags replay after a death; outer variants 3 and 4 fall back to 2 and 1 up to level 20.
        foreach (var (level, outer, shown) in new[] { (11, 3, -1), (20, 3, 2), (20, 4, 1), (21, 3, 3), (21, 4, 4) })
        {
            FieldManager.ResetPlayerPrefsPos(0);
            Start(("level", level), ("playerDied", 1), ("randarchobs2", 1), ("outerObs" + outer, 1));
            // The saved randarchobs2 flag brings back ring two's variant at index 2.
            Assert.Equal(2, Shown(GameHost.field.archChildren2));
            Assert.Equal(shown, Shown(GameHost.field.outerObsChildren));
        }
        // A fresh roll never picks arch variant 2 up to level 8.
        for (int i = 0; i < 30; i++)
        {
            // playerDied is 0, so each of the 30 rounds rolls a new layout.
            FieldManager.ResetPlayerPrefsPos(0);
            Start(("level", 8), ("playerDied", 0));
            Assert.InRange(Shown(GameHost.field.archChildren1), 0, 1);
        }
        // Levels 12 and 15 reuse the prefs left by the loop. At level 12 the outer ring is present
        // and the arch speed is exactly 1; at 15 it is rolled within 0.8 to 1.2.
        Start(("level", 12));
        Assert.NotEqual(-1, Shown(GameHost.field.outerObsChildren));
        Assert.Equal(1f, GameHost.field.archObsSpeed);
        Start(("level", 15));
        Assert.InRange(GameHost.field.archObsSpeed, 0.8f, 1.2f);
        Assert.NotEqual(1f, GameHost.field.archObsSpeed);
    }

    [Fact]
    public void TowerRollIsSavedAndRebuiltOnReload()
    {
        Start();
        int size = PlayerPrefs.GetInt("blocksSize");
        // InRange includes both ends, so this accepts tower sizes from 10 to 19.
        Assert.InRange(size, 10, 19);
        Assert.InRange(PlayerPrefs.GetInt("goldBlockRand"), 10, 14);
        Assert.Equal(size, GameHost.Tower().Count());
        Color colour = GameHost.blocks.colorVariants[PlayerPrefs.GetInt("clrVariants")];
        Assert.Equal(colour, GameHost.Tower().First().GetComponent<Renderer>().material.color);
        // A clone's name is the template name followed by "(Clone)". It is read before the reload
        // so it can be compared with the rebuilt tower.
        string prefab = GameHost.blocks.blockPrefab[PlayerPrefs.GetInt("selectPrefab")].name + "(Clone)";
        Play("next");
        Assert.Equal(size, GameHost.Tower().Count());
        Assert.All(GameHost.Tower(), t => Assert.Equal(prefab, t.gameObject.name));
        Assert.Equal(GameHost.Tower().Last().position.y, GameHost.blocks.winTransform.position.y);
    }

    [Fact]
    public void TowerStartPathsAndGoldBlocks()
    {
        StartWithTower(12, 5, ("selectPrefab", 1));
        var tower = GameHost.Tower().ToList();
        // With a gold interval of 5 and 12 blocks, only indices 5 and 10 are gold; index 0 is not.
        Assert.Equal(new[] { 5, 10 }, Enumerable.Range(0, 12).Where(i => tower[i].tag == "goldBlock"));
        Assert.All(tower, t => Assert.Equal("RoundBlock(Clone)", t.gameObject.name));
        // The first block is 1.1 wide and the blocks after it are 1.
        Assert.Equal(1.1f, tower[0].localScale.x, 3);
        Assert.Equal(1f, tower[1].localScale.x, 3);
        // After a death the saved tower comes back even with the setup flag cleared.
        Start(("saveCurrentBlocksSetup", 0), ("playerDied", 1));
        Assert.Equal(12, GameHost.Tower().Count());
    }

    [Fact]
    public void HoldingFiresBallsForward()
    {
        Start();
        Play("hold 0.4");
        Assert.True(PlayerRect.hasShot);
        Assert.Equal(3, GameHost.Balls().Count);
        // Holding for 0.4 seconds fires three balls, each moving forward at 40 on z.
        Assert.Equal(40f, GameHost.Balls()[0].GetComponent<Rigidbody>().velocity.z);
        Play("wait 0.1");
        Assert.False(PlayerRect.hasShot);
    }

    [Fact]
    public void BlockHitsCostPointsAndBreakingPaysGold()
    {
        // With a gold interval of 2, the block at index 2 is gold.
        StartWithTower(12, 2, ("gold", 3));
        var blocks = GameHost.Tower().Select(t => t.GetComponent<Block>()).ToList();
        blocks[0].hitPoints = 2;
        // A single tap takes the first block from 2 hit points to 1, and the ball is gone within
        // 0.6 seconds.
        string screen = Play("hold 0.05", "wait 0.6");
        Assert.Contains("BallCollisionSound", screen);
        Assert.Equal(1, blocks[0].hitPoints);
        Assert.Empty(GameHost.Balls());
        // Three quick shots break two plain blocks and the gold block at index 2.
        blocks.ForEach(b => b.hitPoints = 1);
        screen = Play("hold 0.35", "wait 0.6");
        Assert.Contains("DestroyBlockSound", screen);
        // The two plain blocks pay 1 each and the gold block pays 5, so 3 + 1 + 1 + 5 = 10. The
        // holder ends at -3 after three breaks.
        Assert.Equal(3 + 1 + 1 + 5, PlayerPrefs.GetInt("gold"));
        Assert.Equal("10", GameHost.goldText.text);
        Assert.Equal(-3f, HolderY);
        Assert.False(blocks[2].gameObject.activeSelf);
    }

    [Fact]
    public void BlockBreaksOnlyWhenHitsComeFasterThanItRecovers()
    {
        StartWithTower(12, 10);
        var block = GameHost.Tower().First().GetComponent<Block>();
        block.hitPoints = 2;
        // The two taps are 1.5 seconds apart, which gives the block time to return to 2 hit
        // points.
        Play("hold 0.05", "wait 1.5", "hold 0.05", "wait 1.5");
        Assert.Equal(2, block.hitPoints);
        Play("hold 0.2", "wait 0.6");
        Assert.False(block.gameObject.activeSelf);
    }

    [Fact]
    public void FullBarFiresSpecialBallsThatDropTheTowerThreeSpacings()
    {
        // A 60-block tower lasts through a 3.1-second hold, which fills the bar.
        StartWithTower(60, 20);
        Play("hold 3.1", "wait 1");
        float y = HolderY;
        Play("hold 0.05");
        Assert.Equal("specialball", GameHost.Balls().Single().tag);
        Assert.True(SpecialBall.isFree3);
        Play("wait 0.6");
        Assert.False(SpecialBall.isFree3);
        // The tower has not moved 0.6 seconds after the shot; 0.3 seconds later it has dropped by
        // 3.
        Assert.Equal(y, HolderY);
        Play("wait 0.3");
        Assert.Equal(y - 3, HolderY);
    }

    [Fact]
    public void BallOnObstacleEndsTheGame()
    {
        Start();
        Play("hold 0.2");
        var ball = GameHost.Balls().First();
        var obstacle = GameHost.field.archChildren1[Shown(GameHost.field.archChildren1)].GetComponent<Obstacle>();
        Assert.Contains("shoot image: hidden | game over: hidden", Play("obstacle"));
        // The obstacle sends the ball back at -20 on z.
        Assert.Equal(-20f, ball.GetComponent<Rigidbody>().velocity.z);
        Assert.False(obstacle.shootWindImage.activeSelf);
        Play("wait 0.05");
        // The camera is off centre while it shakes, and it is back at 0 once the game-over screen
        // shows.
        Assert.NotEqual(0f, GameHost.cameraShaker.transform.localPosition.x);
        string screen = Play("wait 0.2");
        Assert.Contains("game over: shown", screen);
        Assert.Contains("GameOverSound", screen);
        Assert.Equal(0f, GameHost.cameraShaker.transform.localPosition.x);
    }

    [Fact]
    public void ObstacleEndsTheGameOnceAndNeverAfterAWin()
    {
        Start();
        Play("hold 0.35", "obstacle", "wait 0.3");
        // A second obstacle hit plays no second game-over sound.
        Assert.DoesNotContain("GameOverSound", Play("obstacle", "wait 0.3"));
        // A one-block tower is cleared within a 1.5-second hold, which wins the game before the
        // obstacle hit.
        StartWithTower(1, 10);
        Play("hold 1.5");
        Assert.True(WinGame.gameIsWon);
        Play("obstacle", "wait 0.3");
        Assert.False(Obstacle.gameOver);
        Assert.False(GameHost.field.archChildren1[0].GetComponent<Obstacle>().gameOverImage.activeSelf);
    }

    [Fact]
    public void ClearingTheTowerWinsAndClearsTheSavedRolls()
    {
        StartWithTower(1, 10, ("level", 4));
        Assert.Contains("win: shown", Play("hold 1.5"));
        // Winning raises the level from 4 to 5 and sets each saved layout roll to 0, so the next
        // level rolls new ones.
        Assert.Equal(5, PlayerPrefs.GetInt("level"));
        Assert.All(new[] { "saveCurrentBlocksSetup", "randarchobs0", "randarchobs1", "randarchobs2", "outerObs0", "outerObs1", "outerObs2" },
            key => Assert.Equal(0, PlayerPrefs.GetInt(key)));
        Play("wait 0.6");
        Assert.Contains(Engine.objects, o => o.tag == "ball" && !o.activeSelf);
        Assert.Contains("Level: 5", Play("next"));
    }

    [Fact]
    public void ButtonsRetryReloadMenuResetAndHint()
    {
        Start(("level", 6), ("gold", 9));
        Assert.Contains("tap-to-shoot hint: hidden", Play("hint"));
        int arch = Shown(GameHost.field.archChildren1), size = GameHost.Tower().Count();
        Play("retry");
        // Retry saves playerDied = 1, so the reload keeps the same arch and tower size.
        Assert.Equal(1, PlayerPrefs.GetInt("playerDied"));
        Assert.Equal(arch, Shown(GameHost.field.archChildren1));
        Assert.Equal(size, GameHost.Tower().Count());
        Assert.StartsWith("scene: MainMenu", Play("menu"));
        Assert.StartsWith("scene: Game", Play("play"));
        // Reset clears progress; the next load shows level 1 with 0 gold.
        Assert.Contains("Level: 1 | gold: 0", Play("reset", "next"));
    }

    [Fact]
    public void PowerBarFillsDrainsToEmptyAndStaysFull()
    {
        Start();
        // Holding for 1.5 seconds fills the bar halfway, and 1.5 seconds without holding drains it
        // to 0. Once full, it stays full.
        Assert.Contains("power bar: 0.50, star hidden, animation off", Play("hold 1.5"));
        Assert.Contains("power bar: 0.00", Play("wait 1.5"));
        Play("hold 3.1");
        Assert.Contains("power bar: 1.00, star shown, animation on", Play("wait 1"));
    }

    [Fact]
    public void AdsLoadAtStartAndTheInterstitialShowsOnce()
    {
        Start();
        Assert.Contains("ads: banner Bottom loaded True | interstitial loaded True, showing False, shown 0", GameHost.Show());
        Assert.Contains("interstitial loaded True, showing True, shown 1, destroyed False", Play("ad"));
        // Close fires OnAdClosed. The next screen shows the ad destroyed and not loaded, and in
        // the stub, LoadAd after Destroy leaves loaded false.
        Play("close");
        Assert.Contains("interstitial loaded False, showing False, shown 1, destroyed True", Play("ad"));
    }

    [Fact]
    public void FiredBallShowsOnlyTheEquippedSkin()
    {
        Start(("equippedBall", 2));
        Assert.Contains("balls in flight: ball(skin2)", Play("hold 0.05"));
    }

    [Fact]
    public void FramesAreCappedAndTheFpsOverlayShows()
    {
        Start();
        string screen = Play("wait 2");
        Assert.Equal(60, Application.targetFrameRate);
        // 1000 ms / 60 frames = 16.7 ms per frame.
        Assert.Contains("FPS: 16.7 ms (60 fps)", screen);
    }

    [Fact]
    public void FadeImageHidesWhenItsAnimationEnds()
    {
        Start();
        // The fade is still shown at 0.5 seconds and hidden by 1.5 seconds.
        Assert.Contains("fade: shown", Play("wait 0.5"));
        Assert.Contains("fade: hidden", Play("wait 1"));
    }

    [Fact]
    public void ShootPointGizmoDrawsAGreenWireSphere()
    {
        Start();
        // Color.green prints as RGBA(0.00, 1.00, 0.00, 1.00).
        Assert.Contains("gizmos: wire sphere RGBA(0.00, 1.00, 0.00, 1.00) radius 2.5 at (0.00, 1.00, 0.00)", Play("wait 0.1"));
    }

    [Fact]
    public void FieldTakesOneOfItsColours()
    {
        Start();
        var field = Engine.objects.Single(o => o.name == "Field");
        // The material getter copies sharedMaterial's colour, so this reads the colour the field
        // was given.
        Assert.Contains(field.GetComponent<Renderer>().material.color, field.GetComponent<Field>().colors);
    }

    [Fact]
    public void BallLeavingTheCylinderTurnsFree()
    {
        Start();
        Play("hold 0.05", "wait 0.1");
        var ball = GameHost.Balls().Single().GetComponent<Rigidbody>();
        // The trigger exit is sent straight to the cylinder instead of coming from a physics
        // contact.
        GameHost.cylinder.gameObject.SendMessage("OnTriggerExit", ball.GetComponent<Collider>());
        Assert.Equal(5f, ball.mass);
        Assert.Equal(RigidbodyConstraints.None, ball.constraints);
    }
}
