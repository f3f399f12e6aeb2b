/*
 * Drives the main menu through the shared TestGame helpers. Each test calls Start, presses buttons
 * found by their FairyGUI paths, and steps frames or seconds before checking the profile, bag, UI
 * text and match. Windows opened from the menu appear asynchronously, so tests poll UIManager with
 * RunUntil until the component reports isShow. After a second click and some frames, each test
 * expects the window gone. The settings test starts twice, giving the second Start the data path
 * of the first, so the restart must find what the first run saved.
 */
using System.Linq;
using Common;
using Core;
using FairyGUI;
using Model;
using Mono;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The main menu's jobs, played through the start as a player would.
/// </summary>
public class MenuTests
{
    [Fact]
    public void BootMakesTheProfileAndShowsTheMenuOverAMovingBackdropMatch()
    {
        Start();
        Assert.Equal(("Player", 101, 101), (Profile.playerName, Profile.droneID, Profile.remoteControlID));
        // A fresh profile owns items 1101 and 1201 once each; 1101 pairs with drone 101, as the
        // skin test below unlocks drone 102 through item 1102.
        Assert.Equal((1, 1), (BagComponent.Instance.GetItem(1101).count, BagComponent.Instance.GetItem(1201).count));
        // The last of an item can be used.
        BagComponent.Instance.UseItem(1201, 1);
        Assert.Equal(0, BagComponent.Instance.GetItem(1201).count);
        Assert.Equal("Start", Find(Menu, "b1").text);
        Assert.True(Define.AIModel);
        var roles = GamePlayComponent.Instance.allRoleComponents.ToList();
        Assert.All(roles, role => Assert.True(role.isEnemy));
        Vector3[] before = roles.Select(role => role.transform.position).ToArray();
        Seconds(2);
        // The backdrop counts as moving when more than half of Define.RoleCount roles changed
        // position in two seconds; with a RoleCount of 10, at least 6 must have moved.
        Assert.True(roles.Where((role, i) => role.transform.position != before[i]).Count() > Define.RoleCount / 2);
    }

    [Fact]
    public void SettingsSwitchAndAreStillThereAfterARestart()
    {
        // A save before anything has read the profile is written all the same.
        Clean();
        PlayerPrefsServices.sharedInstance.Save();
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));

        Start(null, SystemLanguage.German);
        string data = Application.persistentDataPath;
        Click(Menu, "b2");
        Click(Menu, "n63/n59");
        Click(Menu, "n63/n60");
        // Each switch shows n7 and hides n6 after its click; after the restart both read back as
        // Profile.audio and Profile.vibration being false.
        Assert.Equal((false, true), (Find(Menu, "n63/n59/n6").visible, Find(Menu, "n63/n59/n7").visible));
        Assert.Equal((false, true), (Find(Menu, "n63/n60/n6").visible, Find(Menu, "n63/n60/n7").visible));
        string german = Find(Menu, "b2").text;
        // The language button flips between the system language and English: the first click shows
        // English text and the code "en", the second brings the German text back, while
        // Profile.systemLanguage stays German throughout.
        Click(Menu, "n63/n61");
        Assert.Equal(("Settings", "en"), (Find(Menu, "b2").text, Find(Menu, "n63/n61/n7").text));
        Click(Menu, "n63/n61");
        Assert.Equal(SystemLanguage.German, Profile.systemLanguage);
        Assert.NotEqual("Settings", german);
        Assert.Equal(german, Find(Menu, "b2").text);
        GObject name = Find(Menu, "n63/n53");
        name.text = "Ace";
        // Typing is imitated by setting the text and then raising onSubmit, as a player confirming
        // the field would.
        name.asTextInput.onSubmit.Call();
        Click(Menu, "b2");

        // The second start reuses the first run's data path, so the name, switches and language
        // asserted below must come from what was saved there.
        Start(data, SystemLanguage.German);
        Assert.Equal(("Ace", false, false, SystemLanguage.German), (Profile.playerName, Profile.audio, Profile.vibration, Profile.systemLanguage));
        Assert.Equal(("Ace", german), (Find(Menu, "n63/n53").text, Find(Menu, "b2").text));
        Assert.False(Find(Menu, "n63/n59/n6").visible);
    }

    [Fact]
    public void ModeToggleSwitchesTheNextMatchsMode()
    {
        Start();
        Click(Menu, "n66");
        // Clicking n66 stores mode 1 in playerExtensionData and shows the text of entry 1204; the
        // next match is expected to run as GamePlayModel.BigFight.
        Assert.Equal((1, LanguageHelper.GetLanguage(1204)), (PlayerPrefsServices.sharedInstance.playerExtensionData.gamePlayModel, Find(Menu, "n66/n0").text));
        Click(Menu, "b1");
        // Waits until the AI backdrop match is replaced and the locking phase is over, so the mode
        // read is that of the player's match.
        RunUntil(() => !Define.AIModel && !GamePlayComponent.Instance.inLocking);
        Assert.Equal(GamePlayModel.BigFight, GamePlayComponent.Instance.gamePlayModel);
    }

    [Fact]
    public void GloryOpensWithTheCountsAndClosesWhenToggledOff()
    {
        Start();
        Profile.playCount = 3;
        Profile.killCount = 7;
        Click(Menu, "b3");
        // The null-conditional compare keeps polling while GloryComponent has not been added yet,
        // with 120 as the limit passed to RunUntil.
        RunUntil(() => UIManager.Instance.GetComponent<GloryComponent>()?.isShow == true, 120);
        GComponent glory = UIManager.Instance.GetComponent<GloryComponent>().mainView;
        Assert.Equal(("3", "7"), (Find(glory, "n0/n6").text, Find(glory, "n0/n12").text));
        Click(Menu, "b3");
        Frames(30);
        Assert.Null(UIManager.Instance.GetComponent<GloryComponent>());
    }

    [Fact]
    public void SkinsChooseOwnedOnesAndUnlockLockedOnesThroughAnAd()
    {
        Start();
        Click(Menu, "n68");
        RunUntil(() => UIManager.Instance.GetComponent<SkinComponent>()?.isShow == true, 120);
        GComponent skin = UIManager.Instance.GetComponent<SkinComponent>().mainView;
        // Two frames let the list fill before its items are counted.
        Frames(2);
        Assert.Equal(4, Find(skin, "list1").asList.numItems);
        Assert.Equal(LanguageHelper.GetLanguage(1205), Find(skin, "n2/n0").text);

        // The next drone is locked: an ad unlocks it, then it can be chosen.
        GList drones = Find(skin, "list1").asList;
        // Scrolling by one item's width brings the second drone forward; its label then begins
        // with entry 1206 instead of showing 1205.
        drones.scrollPane.posX += drones.GetChildAt(0).width;
        Frames(2);
        Assert.StartsWith(LanguageHelper.GetLanguage(1206), Find(skin, "n2/n0").text);
        // The first click on n2 plays the ad and adds item 1102; the second selects drone 102, and
        // the menu's loader then points at that drone's image in the Main package.
        Click(skin, "n2");
        Assert.Equal(1, BagComponent.Instance.GetItem(1102).count);
        Click(skin, "n2");
        Assert.Equal(102, Profile.droneID);
        Assert.Equal(UIPackage.GetItemURL("Main", ConfigComponent.Instance.Get<DroneConfig>(102).droneName), Find(Menu, "n68/n1").asLoader.url);
        // A viewing that is rewarded and then closed reports once, as a success.
        var results = new System.Collections.Generic.List<bool>();
        ATSDKComponent.Instance.ShowRewardedAD(results.Add);
        // The callback has already run by the time ShowRewardedAD returns, exactly once and with
        // true.
        Assert.Equal(new[] { true }, results);

        Click(skin, "n6");
        Frames(30);
        Assert.Null(UIManager.Instance.GetComponent<SkinComponent>());
    }
}
