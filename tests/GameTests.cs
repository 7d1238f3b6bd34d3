/*
 * Drives the game through Host commands and checks the menus, player movement, water, machines,
 * music and results by reading components and the status line. xUnit builds a new instance for
 * each test, so the constructor clears PlayerPrefs and reloads the title every time. Because the
 * engine keeps its objects in static lists, that load removes the previous test's scene objects
 * except those marked to be kept. Run points the console at a fresh writer, so each check sees
 * only what its own commands printed. Every frame is 0.02 s, so 50 frames make one second.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Host.Start();
    }

    // Runs host commands and returns what they printed.
    static string Run(params string[] commands)
    {
        // Each call replaces the console writer, so the returned text holds only what these
        // commands printed.
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var command in commands)
            Host.Run(command);
        return output.ToString();
    }

    /// <summary>
    /// The click sends StartGame at once, without a frame. Two frames then follow, as in
    /// Host.Start: the first builds a queued load at its end, and the second runs the new scripts'
    /// Start and Update.
    /// </summary>
    static void StartGame() => Run("click Start", "2");
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static Rigidbody2D Body => Find<Rigidbody2D>("Player");
    static GeneratorController[] Machines => Find<WaterController>("Water").generators.Select(g => g.GetComponent<GeneratorController>()).ToArray();

    [Fact]
    public void TimerPadsSecondsAndHundredthsButNotMinutes()
    {
        // Disabled, the manager is never started or updated by Engine.Step, so only the direct
        // calls below touch the text.
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.enabled = false;
        var text = new GameObject("timeText").AddComponent<Text>();
        // With 2, 5 and 7 the text is 2:05.07: seconds and hundredths take two digits and minutes
        // take as many as they need.
        manager.UpdateTimerUI(text, 2, 5, 7);
        Assert.Equal("2:05.07", text.text);
        manager.UpdateTimerUI(text, 12, 34, 56);
        Assert.Equal("12:34.56", text.text);
    }

    [Fact]
    public void TitleShowsTheRecordPlaysItsMusicAndOpensTheChosenScreen()
    {
        // With PlayerPrefs cleared, the record shown is 0:00.00.
        Assert.Contains("recordTime=RECORD TIME:   0:00.00", Host.Status());
        Assert.True(Find<MainMenuScript>("Menu").BGM.isPlaying);
        Assert.Contains("sound: switchSound", Run("select Credits"));
        // The submit acts at once, and the one frame builds the queued scene.
        Run("submit", "1");
        Assert.StartsWith("Credits", Host.Status());
    }

    [Fact]
    public void MouseClicksPlayNoHighlightSoundAndEmptySpaceGetsTheLastSelectionBack()
    {
        // A click on empty space deselects and holds mouse button 0 down, so Status ends with an
        // empty selected=; after one frame Start is selected again.
        Run("click");
        Assert.EndsWith("selected=", Host.Status());
        Run("1");
        Assert.EndsWith("selected=Start", Host.Status());
        // The highlight and the click of Quit together print exactly one switchSound line.
        Assert.Single(Regex.Matches(Run("click Quit"), "switchSound"));
        Assert.True(Host.quit);
        Assert.Single(Regex.Matches(Run("click Instructions", "1"), "switchSound"));
        Assert.StartsWith("Instructions", Host.Status());
    }

    [Fact]
    public void TitleMusicCarriesOverToAnotherMenuAndBackWithoutRestarting()
    {
        var music = Find<MainMenuScript>("Menu").BGM;
        var output = Run("select Instructions", "submit", "2");
        Assert.True(music.isPlaying);
        Assert.False(Find<OtherMenuScript>("Menu").BGM.isPlaying);
        // The preference is stored as a string, so the check compares against "False".
        Assert.Equal("False", PlayerPrefs.GetString("MenuTransition"));
        // Space in the other menu queues the title, and the next frame builds it.
        output += Run("1 space", "1");
        Assert.StartsWith("Title", Host.Status());
        Assert.Contains("sound: switchSound", output);
        Assert.True(music.isPlaying);
        Assert.DoesNotContain("sound: BGM", output);
    }

    [Fact]
    public void GameTimerCountsUpAndAirDrainsInWaterAndRecoversUpTo100()
    {
        StartGame();
        // 150 frames are 3.00 s, so the timer reads 0:03 plus a few hundredths.
        Run("150");
        Assert.Matches(@"timeText=0:03\.0\d", Host.Status());
        var water = Find<WaterController>("Water");
        // A level of -3 lies above the whole player body, which spans -4.49 to -3.49, so the
        // player is under water; after 100 frames (2 s) the air shown is 87.
        water.waterLevel = -3;
        Run("100");
        Assert.Contains("airText=87", Host.Status());
        // At -7 the water is below the player; 1200 frames (24 s) later the air is back at exactly
        // 100.
        water.waterLevel = -7;
        Run("1200");
        Assert.Equal(100, Find<PlayerController>("Player").air);
    }

    [Fact]
    public void PlayerRunsBrakesFacesItsWayStopsAtWallsAndJumpsOnlyFromTheGround()
    {
        StartGame();
        // At 0.065 per frame, top speed 3 is reached within 47 frames, so after 60 frames the
        // velocity is -3.
        Run("60 left");
        Assert.Equal(-3, Body.velocity.x, 3);
        Assert.True(Find<SpriteRenderer>("Player").flipX);
        Run("10");
        // Ten frames with no input brake by three times the acceleration each: -3 + 10 × 3 × 0.065
        // = -1.05.
        Assert.Equal(-3 + 10 * 3 * 0.065f, Body.velocity.x, 3);
        Run("400 right");
        // The right wall's inner face is at 7.5, so the body stops at 7.5 − 0.25 half width − 0.01
        // gap = 7.24.
        Assert.Equal(7.24f, Body.position.x, 3);
        Assert.True(Find<PlayerController>("Player").touchingRight);
        Assert.False(Find<SpriteRenderer>("Player").flipX);
        Assert.Contains("JumpSound", Run("1 space"));
        Assert.Equal(5, Body.velocity.y);
        // Five frames after the jump the player is still in the air, so space plays no jump sound.
        Assert.DoesNotContain("JumpSound", Run("5", "1 space"));
        // A rise at 5 against 9.81 of gravity takes about 51 frames up and down, so after 66
        // frames the player is back on the floor at -3.99.
        Run("60");
        Assert.Equal(-3.99f, Body.position.y, 3);
        Assert.True(Find<PlayerController>("Player").isGrounded);
        Assert.False(Find<Animator>("Player").GetBool("Jumped"));
    }

    [Fact]
    public void WaterSplashesSlowsThePlayerAndDrownsItAtAirOne()
    {
        StartGame();
        var player = Find<PlayerController>("Player");
        var water = Find<WaterController>("Water");
        water.waterLevel = -3;
        Assert.Contains("splashSound", Run("2"));
        Run("100 right");
        // Under water the player's speed tops out at 2.4 instead of 3, and its gravity scale is
        // 0.7.
        Assert.Equal(2.4f, Body.velocity.x, 3);
        Assert.Equal(0.7f, Body.gravityScale);
        water.waterLevel = -7;
        // Leaving the water, with the level dropped to -7, also splashes, and the top speed
        // returns to 3.
        Assert.Contains("splashSound", Run("2"));
        Run("100 left");
        Assert.Equal(-3, Body.velocity.x, 3);

        water.waterLevel = -3;
        Run("2");
        // With the air set to 1.2, the drown sound comes on the second frame and not the first.
        player.air = 1.2f;
        Assert.DoesNotContain("drownSound", Run("1"));
        Assert.Contains("drownSound", Run("1"));
        Run("50");
        // Below -5 the body is under the floor's top at -4.5, so the drowned player falls through
        // the floor.
        Assert.True(Body.position.y < -5);
    }

    [Fact]
    public void WaterLevelFollowsRunningMachinesAndItsLimitsGrowWithTime()
    {
        StartGame();
        var water = Find<WaterController>("Water");
        // After 600 frames (12 s) three machines are running.
        Run("600");
        Assert.Equal(3, water.generatorCount);
        var level = water.waterLevel;
        Run("1");
        // Each frame then raises the water by 0.001.
        Assert.Equal(level + 0.001f, water.waterLevel, 5);
        // At 1501 frames, just over 30 s, the threshold is 4 and the rise per frame has grown by 1
        // %.
        Run("900");
        Assert.Equal(4, water.generatorThreshold);
        Assert.Equal(0.001f * 1.01f, water.increaseRate, 7);
        // In one frame a level set too high is pulled to -1.025 and one set too low to -7.45.
        water.waterLevel = 5;
        Run("1");
        Assert.Equal(-1.025f, water.waterLevel);
        water.waterLevel = -20;
        Run("1");
        Assert.Equal(-7.45f, water.waterLevel);
    }

    [Fact]
    public void BreakingAMachineNearTheTopSinksTheWaterHarderAndTwoSecondsLonger()
    {
        StartGame();
        var water = Find<WaterController>("Water");
        (float drop, int frames) Sink(float level)
        {
            water.waterLevel = level;
            water.GeneratorDown();
            Run("1");
            var drop = level - water.waterLevel;
            int frames = 1;
            for (; water.isSinking && frames < 500; frames++)
                Run("1");
            return (drop, frames);
        }
        var high = Sink(-1.5f);
        var low = Sink(-4);
        // From -1.5 the first frame drops 0.00975, and from -4 it drops 0.00525.
        Assert.Equal(0.001f * 7.75f + 0.002f, high.drop, 5);
        Assert.Equal(0.001f * 3.25f + 0.002f, low.drop, 5);
        // From -4 the sinking lasts 25 or 26 frames, about half a second; from -1.5 it lasts about
        // 100 frames (2 s) longer.
        Assert.InRange(low.frames, 25, 26);
        Assert.InRange(high.frames - low.frames, 99, 101);
    }

    [Fact]
    public void JumpingIntoARunningMachineBreaksItWithAnExplosionAndABounce()
    {
        StartGame();
        foreach (var machine in Machines)
            machine.regenTime = 20;
        // Every other machine waits 20 s, so only machine 3, at x 1.5, comes up on the first frame
        // and plays createSound.
        Machines[3].regenTime = 0;
        Assert.Contains("createSound", Run("1"));
        // Forty frames running right bring the player to machine 3; it then jumps and moves one
        // more frame.
        var output = Run("40 right", "1 right space", "1 right");
        Assert.Contains("destroySound", output);
        Assert.True(Machines[3].isDestroyed);
        // The bounce leaves the player rising at 3.75, three quarters of the jump force of 5.
        Assert.Equal(3.75f, Body.velocity.y, 3);
        Assert.True(Find<WaterController>("Water").isSinking);
        Assert.Contains("explosions 1", Host.Status());
        // The explosion outlives 29 more frames and is gone on the 30th, 0.6 s after the break.
        Run("29");
        Assert.Contains("explosions 1", Host.Status());
        Run("1");
        Assert.Contains("explosions 0", Host.Status());
    }

    [Fact]
    public void AtTheCapWaitingMachinesAreHeldAndBreakingOneGivesThemNewRandomWaits()
    {
        StartGame();
        foreach (var machine in Machines.Skip(3))
            machine.regenTime = -5;
        Run("2");
        // At the cap, the three waiting machines are held at a wait of 1.
        Assert.All(Machines.Take(3), m => Assert.Equal(1, m.regenTime));
        Run("40 right", "1 right space", "1 right");
        Assert.True(Machines[3].isDestroyed);
        Assert.All(Machines.Take(3), m => Assert.InRange(m.regenTime, 2.9f, 8));
        // The broken machine waits 9 s, and one frame of 0.02 s has already passed.
        Assert.Equal(9 - 0.02f, Machines[3].regenTime, 3);
    }

    [Fact]
    public void MusicFollowsTheAirAndStopsFromTheDrowningUntilTheResults()
    {
        var menuMusic = Find<MainMenuScript>("Menu").BGM;
        // The round trip through Credits leaves the title music playing when the game starts.
        Run("select Credits", "submit", "2", "1 space", "1");
        StartGame();
        var manager = Find<GameManager>("GameManager");
        var player = Find<PlayerController>("Player");
        Assert.False(menuMusic.isPlaying);
        Assert.True(manager.normalBGM.isPlaying);
        // An air of 10 switches to the drowning music, and 50 switches back to the normal music.
        player.air = 10;
        Run("1");
        Assert.True(manager.drowningBGM.isPlaying && !manager.normalBGM.isPlaying);
        player.air = 50;
        Run("1");
        Assert.True(manager.normalBGM.isPlaying && !manager.drowningBGM.isPlaying);
        player.air = 0.5f;
        // After drowning, all three tracks are silent for 100 frames, and the results music starts
        // within the next 60.
        Run("100");
        Assert.False(manager.normalBGM.isPlaying || manager.drowningBGM.isPlaying || manager.resultsBGM.isPlaying);
        Run("60");
        Assert.True(manager.resultsBGM.isPlaying);
    }

    [Fact]
    public void ResultsShowTheRunsTimeAndANewRecordFlashesThenSpaceGoesBackToTheTitle()
    {
        StartGame();
        var manager = Find<GameManager>("GameManager");
        Run("100");
        Find<PlayerController>("Player").air = 0.5f;
        // After 140 frames from the drowning the results are still hidden, and they appear within
        // the next 11.
        Run("140");
        Assert.False(manager.Results.activeSelf);
        Run("11");
        var time = manager.timeText.text;
        Assert.Equal(time, manager.yourTimeText.text);
        // Being the first run after PlayerPrefs were cleared, this run is a new record, so the old
        // record line stays hidden.
        Assert.Contains("newRecord=NEW RECORD!", Host.Status());
        Assert.DoesNotContain("recordTimeText", Host.Status());
        Run("30");
        // The NEW RECORD! text is red 30 frames later and yellow 25 frames after that.
        Assert.Equal(Color.red, manager.newRecord.color);
        Run("25");
        Assert.Equal(Color.yellow, manager.newRecord.color);
        // Space returns to the title, which then shows this run's time as the record.
        Run("1 space", "1");
        Assert.Contains("recordTime=RECORD TIME:   " + time, Host.Status());
        Assert.True(Find<MainMenuScript>("Menu").BGM.isPlaying);
    }

    [Fact]
    public void ALongerTimeByMinuteSecondOrHundredthsIsARecordAndAnEqualOrShorterOneIsNot()
    {
        StartGame();
        var manager = Find<GameManager>("GameManager");
        // Holds the water where it starts, below the player, for a run of over a minute.
        Find<WaterController>("Water").enabled = false;
        // 3100 frames are 62 s, a run of over one minute.
        Run("3100");
        Find<PlayerController>("Player").air = 0.5f;
        Run("160");
        // The text has the form m:ss.hh, so splitting on ':' and '.' gives minute, second and
        // hundredths.
        var time = manager.yourTimeText.text.Split(':', '.').Select(int.Parse).ToArray();
        var (minute, second, hundredths) = (time[0], time[1], time[2]);
        // Stores a record under the three keys, with the hundredths under recordMillisecond,
        // clears the flag and reruns ShowResults directly, returning whether this run beat it.
        bool Beats(int recordMinute, int recordSecond, int recordHundredths)
        {
            PlayerPrefs.SetInt("recordMinute", recordMinute);
            PlayerPrefs.SetInt("recordSecond", recordSecond);
            PlayerPrefs.SetInt("recordMillisecond", recordHundredths);
            manager.record = false;
            manager.ShowResults();
            return manager.record;
        }
        Assert.True(Beats(minute - 1, 59, 99));
        Assert.True(Beats(minute, second - 1, 99));
        Assert.True(Beats(minute, second, hundredths - 1));
        Assert.False(Beats(minute, second, hundredths));
        Assert.False(Beats(minute, second + 1, 0));
        // The last record, which was not beaten, stays stored, and its text pads the seconds and
        // hundredths.
        Assert.Equal($"{minute}:{second + 1:00}.00", manager.recordTimeText.text);
    }
}
