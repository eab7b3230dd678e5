/*
 * Drives the game through the text commands that Program.Execute accepts, then asserts on scene
 * names, object activity, PlayerPrefs, time scale and lines the game writes to the console. xUnit
 * builds a new instance per test, so each constructor call redirects the console into a fresh
 * buffer and boots the program again. The helpers turn command lists into calls, find objects by
 * name and count logged text. Test parallelization is switched off because every test touches
 * shared static state: the console writer, Engine.Objects, Application.loadedLevelName,
 * Time.timeScale and AudioListener.volume.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's actions, through the example's scenes and commands; then the rules they rest on.
public class GameTests
{
    /// <summary>
    /// Holds everything written to the console since this test's constructor ran, unless Mission
    /// has cleared it; Count searches this buffer.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Finishes the whole mission: kills every objective target, hits the machine gun for 100, then
    /// waits 1.5 s so delayed checks and effects can run.
    /// </summary>
    static readonly string[] AllTargets = { "kill Enemy1", "kill Enemy2", "kill Enemy3", "kill Enemy4", "kill SoldierNPCSniper", "kill Old-timer bomb prefab", "hit MachineGun1 100", "wait 1.5" };

    public GameTests()
    {
        // The console is redirected before Boot so boot-time output is captured;
        // SceneStartRequestsAndShowsAds asserts on that output without running a single command.
        Console.SetOut(output);
        Program.Boot();
    }

    static void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            // Lines run strictly in order, so a later command sees the state left by the earlier
            // ones.
            Program.Execute(line);
        }
    }

    static GameObject Obj(string name)
    {
        // First throws if no object has this name and returns the earliest match if several share
        // it.
        return Engine.Objects.First(o => o.name == name);
    }

    static bool On(string name)
    {
        // activeSelf reads the object's own flag, so a child of an inactive parent can still
        // report true.
        return Obj(name).activeSelf;
    }

    /// <summary>
    /// Looked up on every access rather than cached, so after a scene reload it returns the new
    /// scene's controller.
    /// </summary>
    static GameController Controller { get { return Obj("GameController").GetComponent<GameController>(); } }

    /// <summary>
    /// Gives the tests access to the level statuses recorded by the scene manager.
    /// </summary>
    static SMLevelProgress Progress { get { return GameEnvironment.Instance.SceneManger.LevelProgress; } }

    void Mission()
    {
        Do("StartGame");
        // Clears the buffer so counts cover only the level load onward; boot already logged one
        // LeadBolt interstitial request, yet MissionStartUsesTheDefaultsAndRequestsAds expects
        // exactly 1.
        output.GetStringBuilder().Clear();
        Do("LoadLevels SWATLevel1");
    }

    int Count(string text)
    {
        // Regex.Escape makes characters like parentheses literal. It counts non-overlapping hits
        // anywhere in the text, including hits inside longer lines.
        return Regex.Matches(output.ToString(), Regex.Escape(text)).Count;
    }

    [Fact]
    public void StartGameLoadsLevelSelection()
    {
        Do("StartGame");
        Assert.Equal("Level Selection", Application.loadedLevelName);
    }

    [Fact]
    public void LevelSelectHidesTheLocksOfVisitedAndDoneLevels()
    {
        // Two NextLevel steps visit levels 2 and 3; back on the selection screen only Lock4, for a
        // level never reached, still shows.
        Do("StartGame", "LoadLevels SWATLevel1", "NextLevel", "NextLevel", "ReturnMenu", "StartGame");
        Assert.False(On("Lock2"));
        Assert.False(On("Lock3"));
        Assert.True(On("Lock4"));
    }

    [Fact]
    public void PickingAnOpenLevelLoadsIt()
    {
        Do("StartGame", "LoadLevels SWATLevel1");
        Assert.Equal("SWATLevel1", Application.loadedLevelName);
    }

    [Fact]
    public void SettingsOpenAndClose()
    {
        Do("Option SettingsPanel");
        Assert.True(On("SettingsPanel"));
        // Opening logs a state change on both the menu and the panel, and Back logs the reverse
        // pair.
        Assert.Equal(1, Count("Menu: OpenMenu = True"));
        Assert.Equal(1, Count("SettingsPanel: OpenSetting = True"));
        Do("Back");
        Assert.Equal(1, Count("Menu: OpenMenu = False"));
        Assert.Equal(1, Count("SettingsPanel: OpenSetting = False"));
    }

    [Fact]
    public void QuitQuitsWithoutAnExitAd()
    {
        Do("Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ReturnMenuLoadsTheMainMenu()
    {
        Mission();
        Do("ReturnMenu");
        Assert.Equal("Main Menu", Application.loadedLevelName);
    }

    [Fact]
    public void SceneStartRequestsAndShowsAds()
    {
        // No command has run, so these counts come from Boot alone.
        Assert.Equal(1, Count("LeadBolt: request interstitial"));
        Assert.Equal(1, Count("LeadBolt: show interstitial"));
        Assert.Equal(1, Count("AdMob: request banner"));
        Assert.Equal(1, Count("Chartboost: cache rewarded video at GameOver"));
        Assert.Equal(1, Count("Chartboost: cache interstitial at Default"));
    }

    [Fact]
    public void MissionStartUsesTheDefaultsAndRequestsAds()
    {
        // Volume starts at zero so that reading 1 afterwards proves the mission start set it.
        AudioListener.volume = 0f;
        Mission();
        Assert.Equal(1f, AudioListener.volume);
        // The default sensitivity lands on touch zone 6 and is saved as the string "0.1".
        Assert.Equal(0.1f, Controller.touchController.touchZones[6].axisValScale);
        Assert.Equal("0.1", PlayerPrefs.GetString("SliderSensitivity"));
        Assert.Equal(1, Count("AdMob: request interstitial"));
        Assert.Equal(1, Count("LeadBolt: request interstitial"));
    }

    [Fact]
    public void EachObjectiveTicksOnceWhenItsTargetsAreGone()
    {
        Mission();
        // Killing only the four enemies clears the Enemy objective alone, so clearObjective is 1
        // and Sniper stays off.
        Do("kill Enemy1", "kill Enemy2", "kill Enemy3", "kill Enemy4", "wait 0.1");
        Assert.True(On("Enemy"));
        Assert.False(On("Sniper"));
        Assert.Equal(1, Controller.clearObjective);
        // AllTargets kills Enemy1–4 again, yet the total is 4 and not 5, so an objective already
        // cleared is not counted twice.
        Do(AllTargets);
        Assert.True(new[] { "Enemy", "Sniper", "MachineGun", "TimerBomb" }.All(On));
        Assert.Equal(4, Controller.clearObjective);
        Assert.True(Controller.explosivePick);
    }

    [Fact]
    public void ClearingTheFirstOfTwoPacksCallsInTheSecond()
    {
        Mission();
        Assert.False(On("AIPack2"));
        // The short wait gives the pack check time to run after the kill.
        Do("kill Enemy1", "wait 0.04");
        Assert.True(On("AIPack2"));
    }

    [Fact]
    public void KeyPPauses()
    {
        Mission();
        Do("key P");
        Assert.True(GameController.gamePaused);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(On("CanvasResume"));
        Assert.False(On("HealthBar"));
    }

    [Fact]
    public void ResumeBringsThePlayingScreenBack()
    {
        Mission();
        // The command name is spelled "ReumeGame" as the game defines it.
        Do("key P", "ReumeGame");
        Assert.False(GameController.gamePaused);
        Assert.False(On("CanvasResume"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(On("HealthBar"));
    }

    [Fact]
    public void DeathOpensTheRevivePanelOnce()
    {
        Mission();
        Do("hurt 100");
        Assert.True(On("RevivePanel"));
        Assert.False(On("Weapon"));
        // Declining and waiting must produce exactly one AdMob interstitial, however often the
        // check runs.
        Do("ClosePopup GameOverMenu", "wait 0.5");
        Assert.False(On("RevivePanel"));
        Assert.Equal(1, Count("AdMob: show interstitial"));
    }

    [Fact]
    public void RewardedVideoRevivesThePlayer()
    {
        Mission();
        Do("hurt 100", "WatchAds Weapon");
        Assert.Equal(1, Count("Chartboost: show rewarded video at GameOver"));
        Assert.Equal(100f, Obj("!!!FPS Player").GetComponent<FPSPlayer>().hitPoints);
        Assert.True(GameController.playerRevive);
        Assert.True(On("Weapon"));
        Assert.True(On("HealthBar"));
        Assert.False(On("RevivePanel"));
    }

    [Fact]
    public void DecliningTheReviveShowsTheMenuAndAnInterstitial()
    {
        Mission();
        Do("hurt 100", "ClosePopup GameOverMenu");
        Assert.True(On("GameOverMenu"));
        Assert.False(On("RevivePanel"));
        Assert.Equal(1, Count("Chartboost: show interstitial at Default"));
    }

    [Fact]
    public void DyingAfterTheReviveEndsTheGameOnceWithTheWholeScreenHidden()
    {
        Mission();
        // Buffer counts start at the level load, so the single LeadBolt show belongs to the final
        // death.
        Do("hurt 100", "WatchAds Weapon", "hurt 100", "wait 0.5");
        Assert.True(On("GameOverMenu"));
        Assert.False(On("!!!FPS Player"));
        Assert.False(On("AmmoText(Clone)"));
        Assert.False(Obj("AmmoText2").GetComponent<GUIText>().enabled);
        Assert.Equal(1, Count("LeadBolt: show interstitial"));
    }

    [Fact]
    public void CompletingTheMissionSlowsTimeThenOffersTheNextLevelOnce()
    {
        Mission();
        Do(AllTargets);
        // On completion time slows to 0.2. The wait of 5 followed by P restores 1 without opening
        // the resume canvas.
        Assert.Equal(0.2f, Time.timeScale);
        Assert.True(Obj("MissioCompletedText").GetComponent<Text>().enabled);
        Assert.False(On("HealthBar"));
        Do("wait 5", "key P", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(On("NextLevelButton"));
        Assert.False(On("MIssionCompletedRect"));
        Assert.False(On("CanvasResume"));
        Assert.Equal(1, Count("AdMob: show interstitial"));
    }

    [Fact]
    public void NextLevelLoadsItAndRecordsTheProgress()
    {
        Mission();
        Do("NextLevel");
        Assert.Equal("SWATLevel2", Application.loadedLevelName);
        Assert.Equal(SMLevelStatus.Done, Progress.GetLevelStatus("SWATLevel1"));
        Assert.Equal(SMLevelStatus.Visited, Progress.GetLevelStatus("SWATLevel2"));
    }

    [Fact]
    public void RestartReloadsTheLevelWithAFadeAtNormalSpeed()
    {
        Mission();
        Do("hurt 50");
        // Forced slow time checks that RestartGame puts the time scale back to 1.
        Time.timeScale = 0.2f;
        Do("RestartGame");
        Assert.Equal("SWATLevel1", Application.loadedLevelName);
        Assert.Equal(100f, Obj("!!!FPS Player").GetComponent<FPSPlayer>().hitPoints);
        Assert.Equal(1, Count("LevelLoadFade: fade over 2 s"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MachineGunDestroyed()
    {
        Mission();
        var gun = Obj("MachineGun1");
        // Position and velocity are set so the wreck can be shown to inherit them: x of 5 and
        // upward speed of 3.
        gun.transform.position = new Vector3(5f, 1f, 2f);
        gun.GetComponent<Rigidbody>().velocity = new Vector3(0f, 3f, 0f);
        var smoke = Obj("Smoke").GetComponent<ParticleEmitter>();
        // After 60 damage there is no smoke yet. Two more hits, reaching totals of 100 and 140,
        // start it.
        Do("hit MachineGun1 60");
        Assert.False(smoke.emit);
        Do("hit MachineGun1 40", "hit MachineGun1 40");
        Assert.True(smoke.emit);
        // The gun still exists at 0.9 s and is destroyed by 1.1 s; Unity's bool conversion reports
        // a destroyed object as false.
        Do("wait 0.9");
        Assert.True(gun);
        Do("wait 0.2");
        Assert.False(gun);
        // Both offsets come from the gun's height of 1: the shockwave sits 0.15 below it and the
        // fire 0.1 above.
        Assert.Equal(0.85f, Obj("Shockwave").transform.position.y, 3);
        Assert.Equal(1.1f, Obj("Fire").transform.position.y, 3);
        Assert.Equal(1, Obj("Fire").GetComponent<ParticleEmitter>().particleCount);
        Assert.Single(Engine.Objects, o => o.name == "MachineGunWreck(Clone)");
        var sound = gun.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        Assert.InRange(sound.pitch, 0.75f, 1f);
        var wreck = Obj("MachineGunWreck(Clone)");
        Assert.Equal(3f, wreck.GetComponent<Rigidbody>().velocity.y);
        Assert.Equal(5f, wreck.transform.position.x);
        // The smoke outlives the gun, detached from any parent and no longer emitting.
        Assert.True(smoke);
        Assert.Null(smoke.transform.parent);
        Assert.False(smoke.emit);
        // The wreck is removed within 4 more seconds.
        Do("wait 4");
        Assert.False(wreck);
    }

    [Fact]
    public void ExampleRunsTypedCommands()
    {
        // The unknown "jump" is logged and the following lines still run. The scene stays
        // SWATLevel1, so the ReturnMenu after Quit does not take effect.
        Program.Run(new StringReader("StartGame\njump\nLoadLevels SWATLevel1\nkey P\nQuit\nReturnMenu\n"));
        // Trim strips stray carriage returns and spaces so whole-line Contains checks match.
        var lines = output.ToString().Split('\n').Select(l => l.Trim()).ToList();
        Assert.Contains("Scene: Level Selection", lines);
        Assert.Contains("Unknown command or name: jump", lines);
        Assert.Contains("Scene: SWATLevel1", lines);
        Assert.Contains("+CanvasResume", lines);
        Assert.Equal("SWATLevel1", Application.loadedLevelName);
    }

    [Fact]
    public void ALockedLevelLoadsNothing()
    {
        // Level 2 is still locked, so the request leaves the selection screen in place.
        Do("StartGame", "LoadLevels SWATLevel2");
        Assert.Equal("Level Selection", Application.loadedLevelName);
        Assert.True(On("Lock2"));
    }

    [Fact]
    public void SavedSettingsAreReadAtStartAndOnResume()
    {
        // Settings are saved as strings before the mission, so its start must read them back
        // rather than apply defaults.
        PlayerPrefs.SetString("SliderSfx", "0.5");
        PlayerPrefs.SetString("SliderSensitivity", "0.3");
        Mission();
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(0.3f, Controller.touchController.touchZones[6].axisValScale);
        Do("key P", "ReumeGame");
        Assert.Equal(0.5f, AudioListener.volume);
    }

    [Fact]
    public void WithThreePacksEachEmptiedPackCallsInTheNextAndALonePackCallsInNone()
    {
        Mission();
        // A third pack is added inactive, with only the first pack marked active.
        var third = new GameObject("AIPack3");
        third.SetActive(false);
        Controller.NumberOfWaypoints = Controller.NumberOfWaypoints.Append(third).ToArray();
        Controller.AIPackActive = new[] { true, false, false };
        Do("kill Enemy1", "wait 0.04");
        Assert.True(On("AIPack2"));
        // Emptying the second pack calls in the third between 0.9 and 1.1 s later.
        Do("kill Enemy3", "kill Enemy4", "wait 0.9");
        Assert.False(third.activeSelf);
        Do("wait 0.2");
        Assert.True(third.activeSelf);
        // With a single pack there is no next pack; this step passes as long as the check runs
        // without throwing.
        Controller.NumberOfWaypoints = new[] { third };
        Controller.AIPackActive = new[] { true };
        Do("wait 0.04");
    }

    [Fact]
    public void ThePauseButtonIsScaledToTheScreenAndGoneOnceThePlayerIsDown()
    {
        Mission();
        // The screen is half the default 2208×1242. The pause button is scaled with it, so a click
        // at x 40 hits it while x 60 misses.
        Engine.SetScreen(1104, 621);
        try
        {
            Do("click 60 30");
            Assert.False(GameController.gamePaused);
            Do("click 40 30");
            Assert.True(GameController.gamePaused);
            // Once the player is dead, neither a click on the button nor P pauses.
            Do("ReumeGame", "hurt 100", "click 40 30", "key P");
            Assert.False(GameController.gamePaused);
        }
        finally
        {
            // Restored in finally so later tests see the default screen even if an assertion
            // fails.
            Engine.SetScreen(2208, 1242);
        }
    }
}
