/*
 * Exercises the SaveManager singleton through its getters and setters, and through
 * DataMaskManager, whose encrypted keys the tests read and write directly to check what is stored
 * under which name. Each test begins by asserting defaults (score 0, level 1, alien 0 unlocked),
 * so it expects a fresh save. SelfDestruct is called between writes and reads, and the asserts
 * after it show which values survive it. The language tests drive LocalizableText,
 * LanguageListHandler and Host frames to see texts reread and MainMenu reloaded.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// Read through the property on every use rather than cached, so after SelfDestruct the next
    /// access goes to whatever SaveManager.Instance returns then.
    /// </summary>
    static SaveManager Save { get { return SaveManager.Instance; } }

    [Fact]
    public void PurseAddsUpIsSavedAndNeverGoesBelowZero()
    {
        // Additions accumulate, 300 + 200 = 500, and the read comes after SelfDestruct, so the
        // total must outlast it.
        Save.AddCoins(300);
        Save.AddCoins(200);
        Save.SelfDestruct();
        Assert.Equal(500, Save.GetCoins());

        // Taking 800 from 500 would give -300; the purse clamps at 0 instead.
        Save.AddCoins(-800);
        Assert.Equal(0, Save.GetCoins());
    }

    [Fact]
    public void LastScoreIsKeptWithDefaultsLevelOneScoreZero()
    {
        // The last, endless and boss records each start at score 0 and level 1.
        Assert.Equal((0, 1), (Save.GetLastScore(), Save.GetLastLvl()));
        Assert.Equal((0, 1), (Save.GetHighScoreEndless(), Save.GetHighLvlEndless()));
        Assert.Equal((0, 1), (Save.GetHighScoreBoss(), Save.GetHighLvlBoss()));

        // Argument order is score then level, for this and both high-score setters.
        Save.SetLastScore(1200, 4);
        Assert.Equal((1200, 4), (Save.GetLastScore(), Save.GetLastLvl()));
    }

    [Theory]
    [InlineData(false, 900, 6, 1000, 6)]  // level higher: the level is rewritten, the higher score kept
    [InlineData(false, 1500, 3, 1500, 5)] // score higher: the score is rewritten, the higher level kept
    [InlineData(false, 1000, 5, 1000, 5)] // neither higher: kept
    [InlineData(true, 900, 6, 1000, 6)]
    [InlineData(true, 999, 4, 1000, 5)]
    public void HighScoreAndHighLevelEachKeepTheHigherValue(bool boss, int score, int level, int highScore, int highLevel)
    {
        // The ternary picks the boss or endless setter so one body covers both records. Every row
        // seeds 1000 at level 5, then writes its own pair. Score and level are compared
        // separately: (900, 6) keeps 1000 but raises the level to 6, and (999, 4) keeps both old
        // values.
        Action<int, int> set = boss ? Save.SetHighScoreBoss : Save.SetHighScoreEndless;
        set(1000, 5);
        set(score, level);
        Assert.Equal((highScore, highLevel), boss ? (Save.GetHighScoreBoss(), Save.GetHighLvlBoss())
                                                  : (Save.GetHighScoreEndless(), Save.GetHighLvlEndless()));
    }

    [Fact]
    public void AlienZeroStartsUnlockedAndEachAlienBoughtRaisesThePriceUpToFiftyThousand()
    {
        // A fresh save has alien 0 unlocked and alien 1 locked.
        Assert.True(Save.GetUnitUnlocked(0));
        Assert.False(Save.GetUnitUnlocked(1));
        // 200000 covers every purchase below: 500+1250+3000+6000+11000+19000+31500+50000+50000 =
        // 172250.
        Save.AddCoins(200000);
        // The price is read before each purchase and the purse must drop by exactly that much;
        // once it reaches 50000 it stays there.
        foreach (int price in new[] { 500, 1250, 3000, 6000, 11000, 19000, 31500, 50000, 50000 })
        {
            Assert.Equal(price, Save.GetAlienPrice());
            int coins = Save.GetCoins();
            Save.BuyAlienUnlock();
            Assert.Equal(coins - price, Save.GetCoins());
        }

        LocalizableText.setCurrentLanguage("Russian"); // the key is the English name in any language
        // CharData shows the translated name at index 3, yet the unlock set below is stored under
        // the English key Tank_UNLOCKED.
        Assert.Equal("Танк", Save.CharData[3].name);
        Save.SetUnitUnlocked(3, true);
        LocalizableText.setCurrentLanguage("English");
        Assert.True(Save.GetUnitUnlocked(3));
        // An unlocked flag is stored as the int 1; 0 is only the fallback for an absent key.
        Assert.Equal(1, DataMaskManager.GetDecryptedInt("Tank_UNLOCKED", 0));
    }

    [Fact]
    public void UpgradesReadBackAndResetsSetThemBack()
    {
        // Counts are kept per unit and slot: two adds on unit 2, slot 4 give 2, while slot 4 of
        // unit 1 stays 0.
        Save.AddUpgradeForUnit(2, 4);
        Save.AddUpgradeForUnit(2, 4);
        Assert.Equal(2, Save.GetUpgradeForUnit(2, 4));
        Assert.Equal(0, Save.GetUpgradeForUnit(1, 4));

        // One purchase first raises the alien price to 1250, so the 500 read after the reset
        // proves the reset changed it.
        Save.BuyAlienUnlock();
        Save.ResetUpgradeForUnit(2, 4);
        Assert.Equal(0, Save.GetUpgradeForUnit(2, 4));
        Assert.Equal(500, Save.GetAlienPrice()); // the reset also sets ALIENS_BOUGHT back to 1

        // Level keys for Eddie, Energy and Bomb (CharData indices 0, 5 and 6) are written straight
        // into the store, bypassing SaveManager.
        foreach (string key in new[] { "EDDIE_LEVEL", "ENERGY_LEVEL", "BOMB_LEVEL" })
            DataMaskManager.SetEncryptedInt(key, 3);
        Save.ResetUpgrades(); // units 0-5 only
        // Eddie and Energy lie in the reset range and read 0. Bomb, unit 6, keeps 3. With -1 as
        // the fallback, a 0 shows the key was zeroed, not removed.
        Assert.Equal(new[] { 0, 0, 3 }, new[] { "EDDIE_LEVEL", "ENERGY_LEVEL", "BOMB_LEVEL" }.Select(k => DataMaskManager.GetDecryptedInt(k, -1)));
    }

    [Fact]
    public void SettingsAndFirstRunDataHaveDefaultsAndReadBack()
    {
        // Gamepad and audio default to on, both rating counters to 0, and the endless, boss-rush
        // and story flags to off.
        Assert.True(Save.GetGamepad() && Save.GetAudioOn());
        Assert.Equal((0, 0), (Save.GetRatingPending(), Save.GetRatingPlays()));
        Assert.False(Save.GetEndlessUnlocked() || Save.GetBossRushUnlocked() || Save.GetStoryPurchased());
        // INSTALL_TIME is absent until the first GetInstallTime. That call returns today and
        // stores today's Ticks as a decimal string.
        Assert.Null(DataMaskManager.GetDecryptedString("INSTALL_TIME", null));
        Assert.Equal(DateTime.Today, Save.GetInstallTime());
        Assert.Equal(DateTime.Today.Ticks.ToString(), DataMaskManager.GetDecryptedString("INSTALL_TIME", null));

        // SetGamepad takes an int; 0 reads back as false.
        Save.SetGamepad(0);
        Save.SetAudioOn(false);
        Save.SetRatingPending(1);
        Save.SetRatingPlays(7);
        Save.SetEndlessUnlocked(true);
        Save.SetBossRushUnlocked(true);
        Save.SetStoryPurchased(true);
        // The install time is written in the same Ticks-string format, and after SelfDestruct
        // GetInstallTime returns that date instead of today.
        DataMaskManager.SetEncryptedString("INSTALL_TIME", new DateTime(2020, 5, 1).Ticks.ToString());
        Save.SelfDestruct();
        Assert.False(Save.GetGamepad() || Save.GetAudioOn());
        Assert.Equal((1, 7), (Save.GetRatingPending(), Save.GetRatingPlays()));
        Assert.True(Save.GetEndlessUnlocked() && Save.GetBossRushUnlocked() && Save.GetStoryPurchased());
        Assert.Equal(new DateTime(2020, 5, 1), Save.GetInstallTime());
    }

    [Fact]
    public void CatalogueHoldsTwelveAliensWithTranslatedTextsAndSevenUpgradesEach()
    {
        // Twelve entries in fixed order, each index equal to its position, each with seven
        // upgrades indexed 0 to 6.
        var data = Save.CharData;
        Assert.Equal(new[] { "Eddie", "Rifle", "Missile", "Tank", "Sniper", "Energy", "Bomb", "Buzz", "Geist", "Razor", "Fire", "Tron" },
                     data.Select(c => c.name));
        Assert.Equal(Enumerable.Range(0, 12), data.Select(c => c.index));
        Assert.Equal("The escaped leader. Fires quick bursts of plasma.", data[0].description);
        Assert.Equal("Interceptor Shots", data[0].upgrades[0].name);
        Assert.All(data, c => Assert.Equal(Enumerable.Range(0, 7), c.upgrades.Select(u => u.index)));
        // A key missing from the language file yields "<key> is null" (see the last test), so no
        // name or description may end that way.
        Assert.DoesNotContain(data.SelectMany(c => c.upgrades.SelectMany(u => new[] { u.name, u.description }).Append(c.description)),
                              text => text.EndsWith(" is null"));
    }

    [Fact]
    public void ChangingLanguageToRussianPersistsRereadsTextsAndReloadsTheScene()
    {
        // After the switch to Russian, both menu texts are expected to carry the Font registered
        // under this path.
        Host.RegisterAsset("Fonts/roboto-medium", new Font { name = "roboto-medium" });
        Host.SetActiveScene("MainMenu");
        var dropdown = BuildMenu(out Text title, out Text label);
        // One frame lets the components start: the dropdown shows the saved language at index 0,
        // and alien1_name resolves to Eddie.
        Host.RunFrame();
        Assert.Equal(0, dropdown.value);
        Assert.Equal("Eddie", title.text);

        // DoChangeLanguage saves index 1 as Russian under CURRENT_LANGUAGE and rereads texts at
        // once: CharData, sector dialogs and achievement names switch before another frame runs.
        dropdown.value = 1;
        dropdown.GetComponent<LanguageListHandler>().DoChangeLanguage();
        Assert.Equal("Russian", DataMaskManager.GetDecryptedString("CURRENT_LANGUAGE", null));
        Assert.Equal("Эдди", Save.CharData[0].name);
        Assert.StartsWith("Мы слишком долго", SagaMapManager.Instance.Sectors[0].dialogText);
        Assert.Equal("Истребитель", AchievementManager.Instance.GetAchievements()[AchievementManager.ACHIEVEMENT_ELIMINATE].name);

        // The reload happens on the next frame. The old dropdown compares equal to null because
        // Unity's == reports destroyed objects as null, and the Blocker is gone too.
        Host.RunFrame();
        Assert.Contains("[scene] MainMenu", Host.LogLines);
        Assert.True(dropdown == null && GameObject.Find("Blocker") == null);

        // Built again to stand for the reloaded scene; the dropdown now starts at 1 from the saved
        // language.
        dropdown = BuildMenu(out title, out label); // the reloaded scene
        Host.RunFrame();
        Assert.Equal(1, dropdown.value);
        Assert.Equal("Эдди", title.text);
        // In Russian both texts get best fit with wrapping and the registered font, with the
        // best-fit maximum equal to the font size.
        foreach (Text text in new[] { title, label })
            Assert.True(text.resizeTextForBestFit && text.horizontalOverflow == HorizontalWrapMode.Wrap
                        && text.resizeTextMaxSize == text.fontSize && text.font.name == "roboto-medium");
    }

    [Fact]
    public void AKeyTheFileLacksGivesKeyIsNull()
    {
        // The key is set before the first frame, so the text shows its fallback from the start.
        var text = new GameObject("Missing", typeof(RectTransform), typeof(Text), typeof(LocalizableText));
        text.GetComponent<LocalizableText>().LocationKey = "no_such_key";
        Host.RunFrame();
        Assert.Equal("no_such_key is null", text.GetComponent<Text>().text);
    }

    // MainMenu's canvas: the language dropdown (LanguageListHandler), a localized title, a label with LocalizableFont,
    // and the "Blocker" the open dropdown leaves on the root canvas.
    static Dropdown BuildMenu(out Text title, out Text label)
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        new GameObject("Blocker", typeof(RectTransform)).transform.SetParent(canvas.transform, false);
        var titleObject = new GameObject("Title", typeof(RectTransform), typeof(Text));
        // alien1_name is the first alien's name, Eddie in English.
        titleObject.AddComponent<LocalizableText>().LocationKey = "alien1_name";
        titleObject.transform.SetParent(canvas.transform, false);
        var labelObject = new GameObject("Label", typeof(RectTransform), typeof(Text), typeof(LocalizableFont));
        labelObject.transform.SetParent(canvas.transform, false);
        var dropdown = new GameObject("Language", typeof(RectTransform), typeof(Dropdown), typeof(LanguageListHandler));
        dropdown.transform.SetParent(canvas.transform, false);
        title = titleObject.GetComponent<Text>();
        label = labelObject.GetComponent<Text>();
        return dropdown.GetComponent<Dropdown>();
    }
}
