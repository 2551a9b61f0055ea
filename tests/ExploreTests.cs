/*
 * Drives the game end to end through GameRun to check the explore map: loading and the HUD, spawn
 * rounds stored as GeoMob and GeoTown rows and placed again after a restart, popups for tapping
 * map objects, resting, recovery over time, notifications, visibility, movement states, sky and
 * camera. Each test builds its own GameRun and usually reaches the map through EnterExplore. It
 * then mixes commands passed to Do with direct changes to shared static state such as chm.pc and
 * GameBoss settings. Checks read either the lines printed by show or the rows written to the
 * backend data file, so a test often waits briefly before reading stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ExploreTests
{
    /// <summary>
    /// Returns the popup text with its prefix cut off, or null when no popup line is shown. The
    /// prefix "ExploreManager/popupCanvas/popupText: " is 38 characters long (14 + 1 + 11 + 1 + 9 +
    /// 2), which is why Substring starts at 38.
    /// </summary>
    static string PopupText(GameRun game)
    {
        return game.Show().FirstOrDefault(l => l.StartsWith("ExploreManager/popupCanvas/popupText: "))?.Substring(38);
    }

    /// <summary>
    /// Filters the stored GeoMob rows by itemType; the tests use "mob", "npc" and "treasure".
    /// </summary>
    static List<JObject> Geo(GameRun game, string type)
    {
        return game.Rows("GeoMob").Where(r => (string)r["itemType"] == type).ToList();
    }

    [Fact]
    public void EnteringExploreCentresTheMapAndShowsTheStatus()
    {
        using (GameRun game = new GameRun())
        {
            game.SignIn();
            game.CreateCharacter("Aldo", "Human");
            // Half a second in, the map is still loading, yet the spawner must already report
            // ready and the map scale must already be set.
            game.Do("wait 0.5");
            Assert.Contains("ExploreManager/loadingPanel/panelText: loading map...", game.Show());
            Assert.True(SpawnMob2.instance.CheckSpawnReady());
            Assert.True(GameBoss.mapScale > 0);

            // After three more seconds the loading panel must be gone and the HUD must show a
            // fresh character: health at 100 and no progress towards the next level.
            game.Do("wait 3");
            List<string> screen = game.Show();
            Assert.DoesNotContain("ExploreManager/loadingPanel/panelText: loading map...", screen);
            Assert.Contains("[slider] ExploreManager/hudCanvas/playerHealth: 100", screen);
            Assert.Contains("[slider] ExploreManager/hudCanvas/playerXPtoLevel: 0", screen);
            Assert.Contains(screen, l => l.StartsWith("ExploreManager/hudCanvas/devInfoBox: Nearby creatures: "));
            // The avatar's body material and the Animator that MrAnimator drives must both come
            // from the scene's AvatarManager.
            AvatarManager avatar = UnityEngine.Object.FindObjectOfType<AvatarManager>();
            Assert.Equal(chm.avatar.baseMaterial, avatar.bodyRenderer.material.name);
            Assert.Same(avatar.playerModel.GetComponent<Animator>(), MrAnimator.playerModel);
        }
    }

    [Fact]
    public void SpawnRoundsPlaceStoreAndComeBack()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // A first round stores exactly GameBoss.randomMobSpawnCount mobs, the two NPCs in the
            // order merchant then wizard, and a single town.
            Assert.Equal(GameBoss.randomMobSpawnCount, Geo(game, "mob").Count);
            Assert.Equal(new[] { "merchant", "wizard" }, Geo(game, "npc").Select(r => (string)r["itemShortName"]));
            Assert.Single(game.Rows("GeoTown"));
            // At least two mobs are of the kinds the tap tests treat as near enough to fight.
            Assert.True(Geo(game, "mob").Count(r => (string)r["itemShortName"] == "twisted sapling" || (string)r["itemShortName"] == "dragon kin") >= 2);
            // Object ids from before the restart; the checks after the reload compare against this
            // list.
            List<string> placed = game.Rows("GeoMob").Select(r => (string)r["objectId"]).ToList();
            Assert.All(game.Rows("GeoMob"), r => Assert.True(GameObject.Find((string)r["objectId"]) != null, r.ToString()));

            // Restart starts the player again on the same data file, so the existing character is
            // selected instead of created.
            game.Restart();
            game.SignIn();
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 3.5");
            game.WaitForSpawns();
            // A restart must not store new rows other than treasure: rows that are not treasure,
            // or that were placed before, must add up to the old count. Example: 12 placed rows
            // plus one new chest still count 12.
            Assert.Equal(placed.Count, game.Rows("GeoMob").Count(r => (string)r["itemType"] != "treasure" || placed.Contains((string)r["objectId"])));
            Assert.Single(game.Rows("GeoTown"));
            // Every stored row, the town included, must have its scene object back after the
            // reload.
            Assert.All(game.Rows("GeoMob"), r => Assert.True(GameObject.Find((string)r["objectId"]) != null, r.ToString()));
            Assert.NotNull(GameObject.Find((string)game.Rows("GeoTown")[0]["objectId"]));

            // Latitude 51.5107 is 0.01 degrees, roughly a kilometre, north of the start at
            // 51.5007. The move must start a new round that adds mobs, some of them north of
            // 51.508.
            game.Do("gps 51.5107 -0.1246");
            game.WaitForSpawns();
            List<JObject> mobs = Geo(game, "mob");
            Assert.True(mobs.Count > placed.Count);
            Assert.Contains(mobs, r => (double)r["itemLat"] > 51.508);
        }
    }

    [Fact]
    public void TappingWorldObjectsShowsTheirPopups()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // The first mob of a near kind is expected to be close enough for the fight prompt,
            // with both Fight and Leave buttons.
            JObject near = Geo(game, "mob").First(r => (string)r["itemShortName"] == "twisted sapling" || (string)r["itemShortName"] == "dragon kin");
            game.Do("tap " + near["objectId"], "wait 0.1");
            Assert.Equal("You encounter a creature. It looks like a fair fight.", PopupText(game));
            List<string> screen = game.Show();
            Assert.Contains("[button] ExploreManager/popupCanvas/fightButton", screen);
            Assert.Contains("[button] ExploreManager/popupCanvas/leaveButton", screen);
            // PopUpLeave must close the popup, so PopupText falls back to null.
            game.Do("press ExploreManager.PopUpLeave");
            Assert.Null(PopupText(game));

            // The mob whose scene object lies farthest from the world origin is taken as out of
            // reach and must get the move-closer message instead.
            GameObject farthest = Geo(game, "mob").Select(r => GameObject.Find((string)r["objectId"])).OrderBy(g => g.transform.position.magnitude).Last();
            game.Do("tap " + farthest.name, "wait 0.1");
            Assert.Equal("a creature is too far away. Move closer to fight it.", PopupText(game));
            game.Do("press ExploreManager.PopUpOK");
            JObject merchant = Geo(game, "npc").First(r => (string)r["itemShortName"] == "merchant");
            // GoTo first moves the device onto the merchant's stored location, so distance cannot
            // block the camp popup.
            game.GoTo(merchant);
            game.Do("tap " + merchant["objectId"], "wait 0.1");
            Assert.Equal("You come upon a camp.", PopupText(game));
            Assert.Contains("ExploreManager/popupCanvas/exploreButton/exploreButtonText: Investigate", game.Show());
            game.Do("press ExploreManager.PopUpLeave");

            JObject town = game.Rows("GeoTown")[0];
            game.GoTo(town);
            game.Do("tap " + town["objectId"], "wait 0.1");
            Assert.Equal("You arrive at the gates of a town.", PopupText(game));
            game.Do("press ExploreManager.PopUpLeave");

            // Resting must not stop a town visit: after RestInOpen and its OK, tapping the town
            // still shows the gates.
            game.Do("press ExploreManager.RestInOpen", "press ExploreManager.PopUpOK", "tap " + town["objectId"], "wait 0.1");
            Assert.Equal("You arrive at the gates of a town.", PopupText(game));
            game.Do("press ExploreManager.PopUpLeave");
            // Picks the mob with the smallest summed latitude and longitude difference from the
            // town, where the player now stands. That way only the unconscious status can refuse
            // the tap.
            string far = (string)Geo(game, "mob").OrderBy(r => Math.Abs((double)r["itemLat"] - (double)town["townLat"]) + Math.Abs((double)r["itemLon"] - (double)town["townLon"])).First()["objectId"];
            chm.pc.charStatus = "uncon";
            game.Do("tap " + far, "wait 0.1");
            Assert.Equal("You are unconscious and can't do that right now.", PopupText(game));
        }
    }

    [Fact]
    public void RestingRefusesAFightAndUnconsciousRefusesEverything()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            JObject near = Geo(game, "mob").First(r => (string)r["itemShortName"] == "twisted sapling" || (string)r["itemShortName"] == "dragon kin");
            // While resting, even the near mob that would otherwise offer a fight is refused.
            // StopResting then breaks camp with its own message.
            game.Do("press ExploreManager.RestInOpen");
            Assert.Equal("You make camp and rest.", PopupText(game));
            game.Do("press ExploreManager.PopUpOK", "tap " + near["objectId"], "wait 0.1");
            Assert.Equal("You are resting. Stop resting first.", PopupText(game));
            game.Do("press ExploreManager.PopUpOK", "press ExploreManager.StopResting");
            Assert.Equal("You break camp and stand ready.", PopupText(game));
        }
    }

    [Fact]
    public void OpeningTreasureRewardsAndRemovesIt()
    {
        using (GameRun game = new GameRun())
        {
            // A chance of 100 makes the first round store exactly one treasure row, which Single
            // relies on.
            GameBoss.treasureChance = 100;
            game.EnterExplore();
            JObject chest = Geo(game, "treasure").Single();
            // Gold and item totals before opening; the chest must raise at least one of them.
            int gold = chm.pc.charGold;
            int items = chm.inv.Sum(i => i.itemCount);
            game.GoTo(chest);
            game.Do("tap " + chest["objectId"], "wait 0.1");
            Assert.Equal("You found a treasure chest!", PopupText(game));
            Assert.Contains("ExploreManager/popupCanvas/exploreButton/exploreButtonText: Open", game.Show());
            // Opening must reward the player and count the find both in memory and in the stored
            // CharRecord row. It must also remove the scene object, mark the stored row inactive
            // and raise the big Treasure notification.
            game.Do("press ExploreManager.PopUpExplore", "wait 0.5");

            Assert.True(chm.pc.charGold > gold || chm.inv.Sum(i => i.itemCount) > items);
            Assert.Equal(1, chm.record.totalTreasureFound);
            Assert.Null(GameObject.Find((string)chest["objectId"]));
            Assert.Equal("inactive", (string)Geo(game, "treasure").Single()["itemStatus"]);
            Assert.Equal(1, (int)game.Rows("CharRecord").Single()["totalTreasureFound"]);
            Assert.Contains("NotifyManager/bigNotifyCanvas/notifyBigMessage(Clone)/notifyTitle: Treasure!", game.Show());

            // two removals in one frame each change their own row
            List<string> mobs = Geo(game, "mob").Select(r => (string)r["objectId"]).Take(2).ToList();
            // RemoveMob runs on the engine's thread; the short wait after it lets the stored rows
            // catch up before they are read.
            EngineLoop.RunOnMain(() => { ExploreManager.RemoveMob(mobs[0]); ExploreManager.RemoveMob(mobs[1]); });
            game.Do("wait 0.1");
            Assert.All(Geo(game, "mob").Where(r => mobs.Contains((string)r["objectId"])), r => Assert.Equal("inactive", (string)r["itemStatus"]));
        }
    }

    [Fact]
    public void RestAndRecoveryOverTime()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // With HP at 1, resting starts a timer whose readout begins at zero.
            chm.pc.currentHP = 1;
            game.Do("press ExploreManager.RestInOpen", "press ExploreManager.PopUpOK", "wait 0.1");
            List<string> screen = game.Show();
            Assert.Contains("ExploreManager/hudCanvas/timerArea/timerText: Resting", screen);
            Assert.Contains(screen, l => l.StartsWith("ExploreManager/hudCanvas/timerArea/timerTime: 0"));

            // Backdating the rest start and the last recovery by two whole intervals plus a minute
            // makes StopResting apply two intervals of resting recovery, taking HP from 1 to 5.
            chm.pc.charStatusStartTime = DateTime.UtcNow.AddMinutes(-GameBoss.recoveryInterval * 2 - 1).ToString();
            chm.pc.charLastRecoveryTime = chm.pc.charStatusStartTime;
            game.Do("press ExploreManager.StopResting");
            Assert.Equal(5, chm.pc.currentHP);
            Assert.Equal("normal", chm.pc.charStatus);

            // Outside rest, one elapsed interval adds a single point (5 to 6), and the HUD then
            // shows Recovering.
            chm.pc.charLastRecoveryTime = DateTime.UtcNow.AddMinutes(-GameBoss.recoveryInterval - 1).ToString();
            GameBoss.instance.CheckForRecovery();
            Assert.Equal(6, chm.pc.currentHP);
            game.Do("wait 0.1");
            Assert.Contains("ExploreManager/hudCanvas/timerArea/timerText: Recovering", game.Show());

            // An unconscious character at 0 HP stays unconscious until unconRecoveryTime minutes
            // have passed. A minute short keeps uncon; a minute over returns normal with 1 HP.
            chm.pc.charStatus = "uncon";
            chm.pc.currentHP = 0;
            chm.pc.charStatusStartTime = DateTime.UtcNow.AddMinutes(-GameBoss.unconRecoveryTime + 1).ToString();
            GameBoss.instance.CheckForRecovery();
            Assert.Equal("uncon", chm.pc.charStatus);
            chm.pc.charStatusStartTime = DateTime.UtcNow.AddMinutes(-GameBoss.unconRecoveryTime - 1).ToString();
            GameBoss.instance.CheckForRecovery();
            Assert.Equal("normal", chm.pc.charStatus);
            Assert.Equal(1, chm.pc.currentHP);
        }
    }

    [Fact]
    public void SpellPointsAndBattleRageComeBack()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // Two elapsed intervals with 0 of 5 spell points are expected to give 2 back. The rage
            // ability has one use, so it starts once and is then refused.
            chm.pc.maxSpellPoints = 5;
            chm.pc.currentSpellPoints = 0;
            chm.pc.charLastSPRecoveryTime = DateTime.UtcNow.AddMinutes(-GameBoss.recoveryInterval * 2 - 1).ToString();
            CharAbility rage = new CharAbility { abilityShortName = "battle rage 1", abilityCountCurrent = 1, abilityCountMax = 1, characterId = chm.pc };
            chm.ability.Add(rage);
            // Notifications scheduled so far; the final check expects exactly two more.
            int scheduled = game.Host.Lines.Count(l => l.StartsWith("[Notification] "));
            // on the engine's thread, as the game calls them, so the saves they ask for queue there
            bool started = false;
            EngineLoop.RunOnMain(() => { started = chm.StartCharacterRage(); chm.StopCharacterRage(); GameBoss.instance.CheckForRecovery(); });
            Assert.True(started);
            Assert.Equal(2, chm.pc.currentSpellPoints);
            EngineLoop.RunOnMain(() => started = chm.StartCharacterRage());
            Assert.False(started);

            // Backdating the last use past rageRecoveryTime lets CheckForRecovery clear
            // abilityLastUsed, restore the use and write a recovery time to the stored row.
            rage.abilityLastUsed = DateTime.UtcNow.AddMinutes(-GameBoss.rageRecoveryTime - 1).ToString();
            EngineLoop.RunOnMain(() => GameBoss.instance.CheckForRecovery());
            Assert.Equal(string.Empty, rage.abilityLastUsed);
            // The wait lets the queued saves reach the data file before the stored rows are read.
            game.Do("wait 0.2");
            Assert.Equal(2, (int)game.Rows("Character").Single()["currentSpellPoints"]);
            JObject stored = game.Rows("CharAbility").Single(r => (string)r["abilityShortName"] == "battle rage 1");
            Assert.Equal(1, (int)stored["abilityCountCurrent"]);
            Assert.False(string.IsNullOrEmpty((string)stored["abilityLastRecovered"]));

            // Called directly on the test thread, the restored use must start rage again and stamp
            // a new last-use time.
            Assert.True(chm.StartCharacterRage());
            Assert.False(string.IsNullOrEmpty(rage.abilityLastUsed));
            Assert.Equal(scheduled + 2, game.Host.Lines.Count(l => l.StartsWith("[Notification] ")));
        }
    }

    [Fact]
    public void TheMessageOfTheDayAndANewerVersionComeFromTheBackendConfig()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // A fresh data file carries no message of the day, so no such notification is shown.
            Assert.DoesNotContain(game.Show(), l => l.Contains("notifyTitle: Hey There!"));

            // Data reads and writes the backend file, so these edits reach the game only once
            // Restart starts it again on that file.
            JObject data = game.Data;
            data["_Config"]["motd"] = "Double gold this weekend!";
            data["_Config"]["currentProdVersion"] = "9.0.0";
            game.Data = data;
            game.Restart();
            game.SignIn();
            game.Do("press CharacterSelectionMenu.SelectCharacter 1", "wait 3.5");
            List<string> screen = game.Show();
            // Each message must be queued exactly once, with version 9.0.0 treated as newer than
            // the running build.
            Assert.Single(screen, l => l.EndsWith("/notifyMessage: Double gold this weekend!"));
            Assert.Single(screen, l => l.EndsWith("/notifyMessage: A newer version of the game is available. Please update!"));
        }
    }

    [Fact]
    public void NotificationQueueShowsBigFirstThenAtMostThree()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // Vibrations so far; only the big notification is expected to add one.
            int vibrations = game.Host.Lines.Count(l => l == "[Handheld] vibrate");
            // Four small notifications are queued before one big one. The big one must still show
            // first, with none of the small ones visible while it is up.
            for (int i = 1; i <= 4; i++) NotifyManager.instance.AddNotificationButton("Note " + i, "message " + i, GameBoss.motdNotifyIcon);
            NotifyManager.instance.AddBigNotification("Achievement Unlocked", "big", GameBoss.levelupNotifyIcon);
            game.Do("wait 0.1");
            List<string> screen = game.Show();
            Assert.Contains("NotifyManager/bigNotifyCanvas/notifyBigMessage(Clone)/notifyTitle: Achievement Unlocked", screen);
            Assert.DoesNotContain(screen, l => l.Contains("Note 1"));
            Assert.Equal(vibrations + 1, game.Host.Lines.Count(l => l == "[Handheld] vibrate"));

            // Closing the big notification reveals at most three of the four small ones, and the
            // Animator is expected to be set to Clapping.
            game.Do("press Notification.AchievementClick", "wait 0.1");
            screen = game.Show();
            Assert.Equal(3, screen.Count(l => l.Contains("notifyTitle: Note ")));
            Assert.True(UnityEngine.Object.FindObjectOfType<Animator>().GetBool("Clapping"));

            // With a timeout of 0, a real-time sleep of just over a second lets notifications
            // expire. Three titles must still be shown afterwards.
            GameBoss.notifyTimeoutSec = 0;
            NotifyManager.instance.AddNotification("Short", "gone soon", GameBoss.motdNotifyIcon);
            game.Do("press Notification.JustClose", "wait 0.1");
            System.Threading.Thread.Sleep(1100);
            game.Do("wait 0.1");
            Assert.Equal(3, game.Show().Count(l => l.Contains("notifyTitle: ")));
        }
    }

    [Fact]
    public void ObjectsShowAsThePlayerNearsThem()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            List<string> screen = game.Show();
            // At least one mob line lacks the "(not seen)" marker, and finding it has played the
            // objectFound sound.
            Assert.Contains(screen, l => l.StartsWith("[mob] ") && !l.EndsWith("(not seen)"));
            Assert.Contains(game.Host.Lines, l => l == "[Audio] sfxSource plays Sounds/objectFound");
            JObject merchant = Geo(game, "npc").First(r => (string)r["itemShortName"] == "merchant");
            game.GoTo(merchant);
            GameObject camp = GameObject.Find((string)merchant["objectId"]);
            Assert.True(camp.GetComponentInChildren<MeshRenderer>().enabled);
            // The camp's light must be on only when GameBoss.GetTimeOfDay reports night.
            Assert.Equal(GameBoss.instance.GetTimeOfDay() == "night", camp.GetComponentInChildren<Light>().enabled);
            // Latitude 51.53 is about three kilometres north of the start, far enough for the
            // camp's mesh to be hidden again.
            game.Do("gps 51.53 -0.1246", "wait 0.5");
            Assert.False(camp.GetComponentInChildren<MeshRenderer>().enabled);
        }
    }

    [Fact]
    public void ThePlayerWalksRunsAndIdlesWithTheDevicesSpeed()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            Animator model = MrAnimator.playerModel;
            // Two fixes 0.00001 degrees of latitude apart, about a metre, give a walking pace. The
            // next fix, about 0.00018 degrees on (near 20 metres in a second), gives running.
            game.Do("gps 51.50071 -0.1246", "wait 1", "gps 51.50072 -0.1246", "wait 0.5");
            Assert.Equal("walk", SpawnController.playerState);
            Assert.True(model.GetBool("Walk"));
            game.Do("gps 51.5009 -0.1246", "wait 1");
            Assert.Equal("run", SpawnController.playerState);
            Assert.True(model.GetBool("Run"));
            // With no new fix for eleven seconds, the player state falls back to idle and the Run
            // flag clears.
            game.Do("wait 11");
            Assert.Equal("idle", SpawnController.playerState);
            Assert.False(model.GetBool("Run"));
        }
    }

    [Fact]
    public void SkyGpsReadoutAndCameraSwipe()
    {
        using (GameRun game = new GameRun())
        {
            game.EnterExplore();
            // Expected sky band by local hour: before 6 or from 22 is night, before 9 is dawn,
            // from 18 is dusk, otherwise day. Example: hour 7 gives Skyboxes/dawn and hour 20
            // gives Skyboxes/dusk.
            int hour = DateTime.Now.Hour;
            string band = hour < 6 || hour >= 22 ? "night" : hour < 9 ? "dawn" : hour >= 18 ? "dusk" : "day";
            Assert.Equal("Skyboxes/" + band, RenderSettings.skybox.name);
            Assert.Contains(game.Show(), l => l.Contains("Location Status: Running") && l.Contains("Last Lat: 51.5007"));

            Vector3 before = Camera.main.transform.position;
            // A moved touch with a delta of 20 to the left must shift the camera on x enough to
            // differ at one decimal place.
            Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(-20, 0) } };
            game.Do("wait 0.2");
            Assert.NotEqual(before.x, Camera.main.transform.position.x, 1);
            // A cancelled touch must stop the camera, so its x holds to three decimal places over
            // the next 0.2 seconds.
            Input.touches = new[] { new Touch { phase = TouchPhase.Canceled } };
            game.Do("wait 0.1");
            Vector3 stopped = Camera.main.transform.position;
            game.Do("wait 0.2");
            Assert.Equal(stopped.x, Camera.main.transform.position.x, 3);
        }
    }
}
