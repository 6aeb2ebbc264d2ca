/*
 * Plays the game through the example Scene and its commands, one fact per behaviour, checking
 * scene objects, SaveLoad fields and PlayerPrefs. Each test builds its own Scene on a temporary
 * prefs file that starts missing. Restart rebuilds the scene on the same file, so saved values
 * carry over. Time moves only in Scene frames, either by a fixed wait or frame by frame until a
 * condition holds. Parallel runs are turned off because Host, PlayerPrefs and Input are static and
 * shared by every Scene.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly string prefs = Path.GetTempFileName();
    Scene scene;

    public GameTests()
    {
        // GetTempFileName created an empty file; deleting it means the first load finds nothing
        // saved and starts from defaults.
        File.Delete(prefs);
        Restart();
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    void Restart()
    {
        scene = new Scene(prefs);
        scene.Frame();
    }

    /// <summary>
    /// The condition is checked before each frame, so the result is 0 if it already holds. The wait
    /// fails after seconds / Step frames (600 for 10 s) and returns frames times Step.
    /// </summary>
    float Wait(Func<bool> until, float seconds = 10)
    {
        int frames = 0;
        for (; !until(); frames++)
        {
            Assert.True(frames < seconds / Scene.Step, "timed out");
            scene.Frame();
        }
        return frames * Scene.Step;
    }

    void Wait(float seconds)
    {
        scene.Command("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    float NearestX()
    {
        Transform loaf = scene.NearestLoaf();
        // Gives 99 when nothing is incoming, far enough off that Jump's speed check rejects the
        // sample.
        return loaf == null ? 99 : Math.Abs(loaf.position.x);
    }

    // Taps as soon as the cat would come down on the nearest loaf once it has reached the centre, or while it is under 0.75 short.
    float Jump(bool perfect)
    {
        float last = 99;
        float seconds = Wait(() =>
        {
            // v is the distance the loaf closed in the last frame, and landingX is where the loaf
            // will be after AirFrames more frames. At x 5 moving 0.15 per frame, landingX is 0.5.
            float x = NearestX(), v = last - x, landingX = x - v * Scene.AirFrames;
            last = x;
            // Requiring v below 1 skips the first sample, which is taken against 99, and any
            // sample where the nearest x jumps by a unit or more.
            return v > 0 && v < 1 && landingX < (perfect ? -0.1f : 0.75f);
        });
        scene.Command("tap");
        // The total counts the waiting, the frame of the tap and the time in the air until
        // landing.
        return seconds + Scene.Step + Wait(() => !scene.InAir);
    }

    GameObject Accessory(Transform parent, int i) => parent.GetChild(i).gameObject;

    void AssertAccessory(int shown)
    {
        for (int i = 0; i < Scene.Accessories; i++)
        {
            // Child 2 of the cat is the Accessories row; exactly the shown index must be active in
            // each of the three rows.
            Assert.Equal(i == shown, Accessory(scene.cat.playerTr.GetChild(2), i).activeSelf);
            Assert.Equal(i == shown, Accessory(scene.cat.accCatImg.transform, i).activeSelf);
            Assert.Equal(i == shown, Accessory(scene.cat.shareAccTr, i).activeSelf);
        }
    }

    void AssertCat(int n)
    {
        Assert.Equal("cat" + n + " idle", scene.cat.playerTr.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("cat" + n + " jump", scene.cat.playerTr.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("cat" + n + " idle", scene.cat.accCatImg.sprite.name);
        Assert.Equal("cat" + n + " idle", scene.cat.shareSpR.sprite.name);
    }

    [Fact]
    public void StartAppliesTheSavedCatAndAccessory()
    {
        // This is set only in memory. Since Restart reloads from the file and cat 2 is expected,
        // the save that SetAcc triggers must carry currentPlayer as well.
        scene.saveLoad.currentPlayer = 2;
        scene.cat.SetAcc(1);
        Restart();

        AssertCat(2);
        AssertAccessory(1);
    }

    [Fact]
    public void PlayResetsTheSceneAndLoavesSlideIn()
    {
        scene.Command("play");
        Jump(true);
        Jump(true);
        // With no further taps the round ends; 20 s leaves room for the wait until a hit plus the
        // six-second countdown.
        Wait(() => scene.resultPanel.activeSelf, 20);
        // The camera has moved up during the round, so the assertions after the next play show
        // that it is put back.
        Assert.True(Camera.main.transform.position.y > 0);

        scene.Command("play");
        Assert.False(scene.resultPanel.activeSelf);
        Assert.Equal(0, Camera.main.transform.position.y);
        Assert.Equal(0, scene.cat.breadStackDid.childCount + scene.bread.breadStackTr.childCount);
        Assert.Equal((0f, -0.98f), (scene.cat.transform.position.x, scene.cat.transform.position.y));
        Assert.Equal("0", scene.cat.scoreText.text);

        Wait(() => scene.bread.breadStackTr.childCount == 1);
        Transform first = scene.bread.breadStackTr.GetChild(0);
        Assert.Equal(10, Math.Abs(first.position.x));
        Assert.Equal(-1, first.position.y);
        scene.Frame();
        // 10 * Step over the distance moved in one frame gives the seconds to cross 10 units:
        // moving 0.1 per frame gives 1.67 s, inside 0.889 to 2.001.
        Assert.InRange(10 * Scene.Step / (10 - Math.Abs(first.position.x)), 0.889f, 2.001f);
        Jump(true);
        Assert.Equal(0, first.position.x);
        Wait(() => scene.bread.breadStackTr.childCount == 1);
        Assert.Equal(0.5f, scene.bread.breadStackTr.GetChild(0).position.y);
    }

    [Fact]
    public void TapJumpsOnlyBelowTheTopBarWhilePlayingAndOnTheGround()
    {
        scene.Command("tap");
        Assert.False(scene.InAir);

        scene.Command("play");
        // With pauseFlag set the tap is ignored; once it is cleared, a tap at 90% of the height is
        // ignored too.
        scene.cat.pauseFlag = true;
        scene.Command("tap");
        Assert.False(scene.InAir);
        scene.cat.pauseFlag = false;
        scene.Command("tap top");
        Assert.False(scene.InAir);
        Assert.False(scene.cat.jumpSound.isPlaying);

        scene.Command("tap");
        Assert.True(scene.InAir);
        Assert.True(scene.cat.jumpSound.isPlaying);
        // The stub's flag never clears, so it is reset to see whether a tap in the air plays the
        // sound again.
        scene.cat.jumpSound.isPlaying = false;
        scene.Command("tap");
        Assert.False(scene.cat.jumpSound.isPlaying);

        Wait(() => !scene.InAir);
        Assert.True(scene.cat.landingEffect.activeSelf);
        Assert.Equal(0, scene.cat.score);
        scene.saveLoad.soundOn = false;
        scene.Command("tap");
        Assert.True(scene.InAir);
        Assert.False(scene.cat.jumpSound.isPlaying);
    }

    [Fact]
    public void LandingOnALoafScoresOneAndSavesTheCoin()
    {
        scene.Command("play");
        Jump(false);

        Transform loaf = scene.cat.breadStackDid.GetChild(0);
        float x = loaf.position.x;
        // An ordinary landing leaves the loaf off centre, and the loaf then stays where it
        // stopped.
        Assert.NotEqual(0, x);
        Wait(0.2f);
        Assert.Equal(x, loaf.position.x);
        Assert.Equal("Untagged", loaf.GetChild(0).gameObject.tag);
        Assert.Equal("1", scene.cat.scoreText.text);
        Assert.True(scene.cat.landingEffect.activeSelf);
        Assert.True(scene.cat.scoreSound.isPlaying);
        Assert.False(scene.cat.bonusScoreObj.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void PerfectLandingsRaiseTheComboUpToFiveUntilAnOrdinaryLanding()
    {
        scene.Command("play");
        // Perfect landings score 2, 3, 4, then 5 twice as the combo caps at five. The ordinary
        // landing scores 1 and restarts the combo, so the next perfect landing scores 2.
        int[] points = { 2, 3, 4, 5, 5, 1, 2 };
        for (int i = 0; i < points.Length; i++)
        {
            int before = scene.cat.score;
            Jump(points[i] > 1);
            Assert.Equal(points[i], scene.cat.score - before);
            if (points[i] > 1)
                Assert.Equal("+" + points[i] + " PURRFECT", scene.cat.bonusScoreObj.GetComponent<Text>().text);
        }

        Assert.True(scene.cat.bonusEffect.activeSelf);
        Assert.All(scene.cat.bonusSound, s => Assert.True(s.isPlaying));
        Assert.All(Enumerable.Range(0, 7).Select(scene.cat.breadStackDid.GetChild),
            t => Assert.True(t.GetComponent<Animation>().isPlaying));
        Assert.Equal(scene.cat.score, PlayerPrefs.GetInt("coin"));
        Wait(1.1f);
        // After 1.1 s the camera stands level with the seventh landed loaf, the top of the stack.
        Assert.Equal(scene.cat.breadStackDid.GetChild(6).position.y, Camera.main.transform.position.y);
        Assert.False(scene.cat.bonusScoreObj.activeSelf);
    }

    [Fact]
    public void ASideHitEndsTheGameAndTheCountdownShowsTheResult()
    {
        scene.Command("play");
        Jump(false);
        // The ordinary jump lands on the first loaf; with no more taps, the next loaf knocks the
        // cat out.
        Wait(() => scene.KnockedOut);
        float side = Math.Sign(scene.NearestLoaf().position.x);
        // The cat is thrown away from the loaf: a loaf on the right (+1) gives a leftward
        // velocity.
        Assert.Equal(-side, Math.Sign(scene.cat.GetComponent<Rigidbody2D>().velocity.x));
        Assert.True(scene.revivePanel.activeSelf);
        scene.Command("tap");
        Assert.False(scene.InAir);

        int loaves = scene.bread.breadStackTr.childCount;
        Text timer = scene.revivePanel.GetComponent<ReviveManager>().timerText;
        string shown = "";
        float seconds = Wait(() =>
        {
            // The timer text is appended only when it differs from the last one recorded, so each
            // value is kept once, and 5 down to 0 is expected over about six seconds.
            shown += shown.EndsWith(timer.text) ? "" : timer.text;
            return scene.resultPanel.activeSelf;
        });
        Assert.Equal("543210", shown);
        Assert.InRange(seconds, 5.95f, 6.05f);
        Assert.False(scene.revivePanel.activeSelf);
        Assert.Equal(loaves, scene.bread.breadStackTr.childCount);
        Assert.Equal(1, scene.saveLoad.bestscore);
        Assert.Equal(1, PlayerPrefs.GetInt("bestscore"));

        scene.Command("play");
        Wait(() => scene.resultPanel.activeSelf, 20);
        Assert.Equal(1, scene.saveLoad.bestscore);
    }

    [Fact]
    public void ReviveDropsTheCatBackAndSpawningResumes()
    {
        scene.Command("play");
        Wait(() => scene.KnockedOut);
        scene.Command("revive");

        Assert.False(scene.revivePanel.activeSelf);
        Assert.False(scene.KnockedOut);
        Assert.True(scene.InAir);
        Assert.Equal(Camera.main.transform.position.y + 5.3f, scene.cat.transform.position.y);
        // Counting incoming and landed loaves together means only a newly spawned loaf raises the
        // total.
        int loaves = scene.bread.breadStackTr.childCount + scene.cat.breadStackDid.childCount;
        float seconds = Scene.Step + Wait(() => !scene.InAir);
        // A loaf that is already incoming is jumped perfectly, so it cannot knock the cat out
        // before spawning resumes.
        if (scene.NearestLoaf() != null)
            seconds += Jump(true);
        seconds += Wait(() => scene.bread.breadStackTr.childCount + scene.cat.breadStackDid.childCount > loaves);
        Assert.InRange(seconds, 2.3f, 2.34f);
    }

    [Fact]
    public void ChoosingACatAndAnAccessoryShowsThemAndSaves()
    {
        scene.Command("cat 1");
        scene.Command("acc 2");

        AssertCat(1);
        AssertAccessory(2);
        Assert.Equal(2, PlayerPrefs.GetInt("currentAcc"));
        Assert.Equal(1, PlayerPrefs.GetInt("currentPlayer"));
    }

    [Fact]
    public void SaveAndLoadKeepEveryFieldAcrossARestart()
    {
        SaveLoad s = scene.saveLoad;
        // An empty file loads coin 0 with sound on, the first cat open and the second locked; the
        // last play date defaults to today.
        Assert.Equal((0, true, true, false), (s.coin, s.soundOn, s.player_opened[0], s.player_opened[1]));
        Assert.Equal(DateTime.Now.Date, s.lastPlayDate);

        (s.coin, s.bestscore, s.currentAcc, s.currentPlayer, s.playCount, s.reviveCount) = (11, 12, 2, 1, 13, 14);
        (s.attendanceCount, s.bonus_inarow, s.locale, s.duplicateCnt) = (15, 16, 17, 18);
        (s.musicOn, s.soundOn, s.removeAd, s.firstPlay, s.bgOn) = (false, false, true, false, false);
        s.lastPlayDate = new DateTime(2026, 3, 4, 5, 6, 7);
        (s.player_opened[0], s.player_opened[299], s.acc_opened[7], s.dummys[9]) = (false, true, true, 19);
        s.Save();
        Restart();

        s = scene.saveLoad;
        Assert.Equal((11, 12, 2, 1, 13, 14), (s.coin, s.bestscore, s.currentAcc, s.currentPlayer, s.playCount, s.reviveCount));
        Assert.Equal((15, 16, 17, 18), (s.attendanceCount, s.bonus_inarow, s.locale, s.duplicateCnt));
        Assert.Equal((false, false, true, false, false), (s.musicOn, s.soundOn, s.removeAd, s.firstPlay, s.bgOn));
        Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), s.lastPlayDate);
        Assert.Equal((false, true, true, true, 19), (s.player_opened[0], s.player_opened[299], s.acc_opened[7], s.acc_opened[0], s.dummys[9]));
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndOnlyACompletedPurchaseRemovesAds()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Purchaser's messages are expected on the console, so the console is captured for the two
        // commands.
        Console.SetOut(log);
        scene.Command("buy");
        scene.Command("restore");
        Console.SetOut(console);

        Assert.Contains("OnPurchaseFailed", log.ToString());
        // Application.platform here is LinuxPlayer, and restore is expected to report that it is
        // unsupported.
        Assert.Contains("Not supported on this platform", log.ToString());
        Assert.False(scene.saveLoad.removeAd);
        Assert.False(PlayerPrefs.HasKey("removeAd"));

        Product product = new Product("com.galmevo.catbakery.removeads");
        // The stub store never completes a purchase, so ProcessPurchase is called directly with
        // the remove-ads product.
        Assert.Equal(PurchaseProcessingResult.Complete, scene.purchaser.ProcessPurchase(new PurchaseEventArgs(product)));
        Assert.True(scene.saveLoad.removeAd);
        Assert.Equal(1, PlayerPrefs.GetInt("removeAd"));
    }

    [Fact]
    public void TheHintStaysThenFadesThenHides()
    {
        Text hint = scene.hint.GetComponent<Text>();
        // Counting from the Restart frame, the hint is opaque at about 3.4 s, has an alpha of 0.7
        // to 0.9 at 3.7 s, and is hidden by 4.6 s.
        Wait(3.4f);
        Assert.Equal(1, hint.color.a);
        Wait(0.3f);
        Assert.InRange(hint.color.a, 0.7f, 0.9f);
        Assert.True(scene.hint.activeSelf);
        Wait(0.9f);
        Assert.False(scene.hint.activeSelf);
    }
}
