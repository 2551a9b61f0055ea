using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.Analytics;
using Parse;
using Facebook.Unity;
using VoxelBusters.NativePlugins;

public class chm : MonoBehaviour {
	// LOCAL VARIABLES
	// Character
	private static bool deepDebug = false;
	public static chm instance;
	public static Character pc;
	public static List<CharInventory> inv;
	public static List<CharAbility> ability;
	public static List<CharAward> award;
	public static CharRecord record;
	public static CharAvatar avatar;
	public static CharDice dice;

	// save values
	private static bool newCharSaved;
	private static bool newCharInvSaved;
	private static bool newCharRecordSaved;
	private static bool newCharAvatarSaved;
	private static bool newCharDiceSaved;
	private static bool isAwake; // to let other scripts know that Awake() has run
	private static bool isCharacterLoaded; // to let other scripts know a character has been loaded

	// save status
	private static bool saveError;
	private static string saveErrorMsg;
	private static bool loadError;
	private static string loadErrorMsg;
	private static bool deleteError;
	private static string deleteErrorMsg;

	public static bool characterLoadFinished;
	public static bool inventoryLoadFinished;
	public static bool abilityLoadFinished;
	public static bool recordLoadFinished;
	public static bool avatarLoadFinished;
	public static bool awardLoadFinished;
	public static bool diceLoadFinished;
	public static bool isSaving;
	public static string lastSuccessfulSaveTime;
	public static string lastSuccessfulLoadTime;
	public static string lastSaveAttemptTime;

	// OneSignal values
	private static string OSCharName;
	private static string OSCharLevel;
	private static string OSAppVersion;




	/// <summary>
	/// Only one manager survives scene loads. A later copy destroys its own GameObject so the
	/// static character state keeps a single owner.
	/// </summary>
	void Awake() {
		// persist chm until the backend can support multiple characters
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		DontDestroyOnLoad (gameObject);

		// set variable that lets other scripts know this script is awake
		isAwake = true;
	}


	/// <summary>
	/// Copies the device's last known location into the character before saving, so the dirty check
	/// then includes a position change.
	/// </summary>
	public void SaveChar () {
		// checking of player position information; a stopped location service has no position
		if (Input.location.status == LocationServiceStatus.Running && (pc.charLastLat != Input.location.lastData.latitude || pc.charLastLon != Input.location.lastData.longitude)) {
			pc.charLastLat = Input.location.lastData.latitude;
			pc.charLastLon = Input.location.lastData.longitude;
		}

		StartCoroutine (SaveCharToParse ());
	}

	public void SaveNewChar (Character newCharacter, List<CharInventory> newInventory) {
		StartCoroutine (SaveNewCharToParse (newCharacter, newInventory));
	}

	public void LoadChar (string charObjectId) {
		StartCoroutine (LoadCharFromParse (charObjectId));
	}

	public void DeleteChar (string charObjectId) {
		StartCoroutine (MarkCharDeleted (charObjectId));
	}


	/// <summary>
	/// Week of the year uses weeks that start on Monday. Week 1 is the first week with at least
	/// four days in the new year, so the days of a year before that week belong to the previous
	/// year's last week. The calendar comes from the current thread culture, so a device with a
	/// non-Gregorian culture can give a different number.
	/// </summary>
	public int GetCurrentWeek () {
		//Get the culture property of the thread. Culture info used as almost all cultures have different week rules

		//Time based event globals
		CalendarWeekRule cwr = CalendarWeekRule.FirstFourDayWeek; //Gets the rule to apply when determining the first week of the year.  See msdn for all 3 possible values

		//Determines what day is the first day of the week in calculation (Monday may not be first day in some cultures, so we can set it explicitly)
		DayOfWeek startOfWeek = DayOfWeek.Monday;

		CultureInfo myCI = Thread.CurrentThread.CurrentCulture; //Reads the CultureInfo

		//Accesses the week related information, IE First day of week
		Calendar myCal = myCI.Calendar;
		int weekOfYear = myCal.GetWeekOfYear (DateTime.Now, cwr, startOfWeek);

		return weekOfYear;
	} // get current week (end)



	/// <summary>
	/// Repairs records that older characters lack, and rolls the weekly counters over. It expects
	/// pc, record and dice to be loaded.
	/// </summary>
	private void PCFieldCheck() {
		//Fail safe for if charRecords doesn't exist or was made before the record was added
		//Ignores the null key warning because the key is the parent object!
		#pragma warning disable CS0252
		if (record.characterId == null) {
			if (deepDebug) {Debug.Log ("[CHM] CharRecord characterId was null");}
			record.characterId = pc;
			// set thisWeek
			record.thisWeek = GetCurrentWeek ();
			SaveChar ();
		}
		// When the week number changes, the weekly kill total resets to 0. This compares only the
		// week number and not the year. For example, week 52 moving to week 1 counts as a change,
		// but the same week number in a later year does not.
		if (record.thisWeek != GetCurrentWeek ()) {
			// update thisWeek & reset
			record.thisWeek = GetCurrentWeek ();
			record.totalKillsWeek = 0;
			if (deepDebug) {Debug.Log ("[CHM] Record Current Week outdated, set to " + record.thisWeek);}
			SaveChar ();
		}

		//Fail safe for if charDice doesn't exist or was made before it was added
		//Ignores the null key warning because the key is the parent object!
		if (dice.characterId == null) {
			if (deepDebug) {Debug.Log ("[CHM] CharDice characterId was null");}
			dice.characterId = pc;
			dice.activeDice = "000"; // default
			List<string> diceList = new List<string>() {"000"}; // default
			dice.availDice = diceList;

			SaveChar ();
		}
		#pragma warning restore CS0252

		//Update our OneSignal Tags with values that may not have been set at initial
		UpdateStandardOneSignalTags();
	} // PC Field Check()


	/// <summary>
	/// Runs once per version change and then stamps charVersion so it does not repeat. The gifts go
	/// only to characters that own none of their equipped body item or of their primary hand item.
	/// </summary>
	private void CharVersionUpdate() {
		// version 0.2.4, 2018.05.23 - add healing potions & revive wards to existing
		if (pc.charVersion != GameBoss.characterVersion) {
			if (GetItemCountByShortName (pc.bodyItem) == 0) {

				// gift revive ward & healing potion to new body armor equipped
				AdjustInventoryByShortName (pc.bodyItem, 1);
				AdjustInventoryByShortName ("healing potion", 1);
				AdjustInventoryByShortName ("revive ward", 1);
			}

			// check primary or offhand for potential need to gift
			if (GetItemCountByShortName (pc.primaryHandItem) == 0) {
				AdjustInventoryByShortName (pc.primaryHandItem, 1);
			}

			// after any updates, set chracter version so this doesn't run again
			pc.charVersion = GameBoss.characterVersion;
			SaveChar ();
		}
	}

	/// <summary>
	/// Records the new rank, saves that award at once, then pays any reward set for that rank in
	/// DataManager. Returns the localized reward text, or an empty string when the rank has no
	/// reward.
	/// </summary>
	public static string AdjustAchievement(string shortName, int newRank) {
		// returns string of achievements earned to be displayed on SummaryMenu
		string returnedString = string.Empty;
		// note sure why, but achievement reward progress doesn't work, so my hack is to track which reward is given and save once for each guaranteed time an award is given
		bool awardCharSave = false;
		bool awardXPAdjust = false;

		// if the achievement is already on file...
		if (award.Exists (x => x.awardShortName == shortName)) {
			// update existing award progress
			int awardIndex = award.FindIndex (x => x.awardShortName == shortName);

			award [awardIndex].awardRank = newRank;
			award [awardIndex].awardDate = DateTime.Now.ToString();
			award [awardIndex].SaveAsync ();

			returnedString = "success";

			// Unity Analytics for campaign tracking
			if (GameBoss.unityAnalytics) {Analytics.CustomEvent ("award earned", new Dictionary<string, object>
				{
					{ "award", shortName },
					{ "rank", newRank }
				});}

			// Facebook Analytics
			Dictionary<string, object> fbParameters = new Dictionary<string, object>();
			fbParameters [AppEventParameterName.Description] = shortName;
			fbParameters [AppEventParameterName.Level] = newRank;
			FB.LogAppEvent (AppEventName.UnlockedAchievement, parameters: fbParameters);

		} else {
			// create a new award object
			CharAward newAward = new CharAward();
			newAward.characterId = pc;
			newAward.awardShortName = shortName;
			newAward.awardRank = newRank;
			newAward.awardDate = DateTime.Now.ToString();
			award.Add (newAward);
			newAward.SaveAsync ();

			returnedString = "success";
		} // award exists? (end)

		// does the achievement have a reward for its new rank?
		if (returnedString == "success") {
			returnedString = string.Empty;

			// get index locations
			int awardIndex = DataManager.instance.GetAwardIndex (shortName);
			// The reward table is indexed by the award's position in DataManager and the rank's
			// position within it. Either index being -1 means no reward is paid.
			int rewardRankIndex = DataManager.instance.GetAwardRankIndex (shortName, newRank);

			if (deepDebug) {Debug.Log ("[CHM] rewardAwardIndex = " + awardIndex + ", rewardRankIndex = " + rewardRankIndex);
			Debug.Log ("[CHM] rankRewards Count = " + DataManager.awardData.items [awardIndex].awardRanks [rewardRankIndex].rankRewards.Count);}

			if (rewardRankIndex != -1 && awardIndex != -1) {

				// check each entry in ranks for reward (only 1 for now)
				foreach (KeyValuePair<string, int> entry in DataManager.awardData.items [awardIndex].awardRanks[rewardRankIndex].rankRewards) {
					// add entry separator if the string isn't empty
					if (returnedString == string.Empty) {
						returnedString += LocalizationManager.instance.GetLocalizedValue ("achievementReward");
					} else {
						returnedString += " " + LocalizationManager.instance.GetLocalizedValue ("and") + " ";
					}

					if (entry.Key == "gold") {
						pc.charGold += entry.Value;
						awardCharSave = true;
						returnedString += String.Format (LocalizationManager.instance.GetLocalizedValue ("achievementRewardGold"), entry.Value);
					} else if (entry.Key == "xp") {
						pc.charXP += entry.Value;
						awardCharSave = true;
						awardXPAdjust = true;
						returnedString += String.Format (LocalizationManager.instance.GetLocalizedValue ("achievementRewardXP"), entry.Value);
					} else {
						// Any key other than gold or xp is treated as an item short name. It goes
						// through AdjustInventoryByShortName, which saves the inventory row on its
						// own.
						AdjustInventoryByShortName (entry.Key, entry.Value);
						string itemName = entry.Key;
						// A plural is made by adding "s" to the short name. For example, 2 of
						// "healing potion" gives "healing potions".
						if (entry.Value > 1) {itemName += "s";}
						returnedString += String.Format (LocalizationManager.instance.GetLocalizedValue ("achievementRewardItem"), entry.Value, itemName);
					}
				} // foreach (end)
			} // check if valid index locations (end)

			if (awardCharSave) {
				instance.SaveChar ();
			}
			if (awardXPAdjust) {
				// XP can cross a level threshold, so the explore screen re-checks for a level-up.
				ExploreManager.instance.UpdateLevelUpState ();
			}
			// END saving fix
		} else {
			returnedString = "fail";
		} // reward check (end)

		return returnedString;
	} // AdjustAchievement (end)

	public static bool GetIsItemEquipped (string shortName) {
		bool isIt = false;

		if (pc.magicSlot1 == shortName) {
			isIt = true;
		} else if (pc.magicSlot2 == shortName) {
			isIt = true;
		} else if (pc.magicSlot3 == shortName) {
			isIt = true;
		} else if (pc.primaryHandItem == shortName) {
			isIt = true;
		} else if (pc.offHandItem == shortName) {
			isIt = true;
		} else if (pc.bodyItem == shortName) {
			isIt = true;
		}

		return isIt;
	} // GetIsItemEquipped end

	/// <summary>
	/// This replaces pc with a plain deserialized object. It is not linked to a loaded backend row.
	/// </summary>
	public static void LoadCharJson (string playerAsObject) {
		pc = new Character ();
		pc = JsonUtility.FromJson<Character>(playerAsObject);
	}

	public static int GetItemCountByShortName (string shortName) {
		if (inv.Exists (x => x.itemShortName == shortName)) {
			int invIndex = inv.FindIndex (x => x.itemShortName == shortName);
			return inv [invIndex].itemCount;
		} else {
			return 0;
		}
	} // get item count by shortname (end)

	public static int GetInvIndexByShortName (string shortName) {
		if (inv.Exists (x => x.itemShortName == shortName)) {
			return inv.FindIndex (x => x.itemShortName == shortName);
		} else {
			return -1;
		}
	} // get inventory index by shortname (end)

	/// <summary>
	/// Adds invCount, which may be negative, to an owned item. A result above 0 is saved. A result
	/// of exactly 0 deletes the row both on the backend and in the list, except for shop items,
	/// which keep their zero row.
	/// </summary>
	public static void AdjustInventoryByShortName (string shortName, int invCount) {
		if (inv.Exists (x => x.itemShortName == shortName)) {
			int invIndex = inv.FindIndex (x => x.itemShortName == shortName);
			inv [invIndex].itemCount = inv [invIndex].itemCount + invCount;

			if (deepDebug) {Debug.Log ("[CHM] Inventory Count for " + inv [invIndex].itemShortName + " increased by " + invCount + ", count now = " + inv [invIndex].itemCount);}

			if (inv [invIndex].itemCount > 0) {
				inv [invIndex].SaveAsync ();
			}

			if (inv [invIndex].itemCount == 0 && inv [invIndex].itemType != "shop") {
				if (deepDebug) {Debug.Log ("[CHM] Deleting CharInventory object on parse for " + inv [invIndex].itemShortName);}
				inv [invIndex].DeleteAsync ();

				if (deepDebug) {Debug.Log ("[CHM] Removing chm.inv List entry for " + inv [invIndex].itemShortName);}
				inv.RemoveAt (invIndex);
			}

		} else {
			// if there are more than 0, cool, add a new line
			if (invCount > 0) {

				string localType = DataManager.instance.GetItemTypeByShortName(shortName);
				if (localType == null || localType == "spell" || localType == "appstore") {
					// do nothing for spell type
					if (deepDebug) {Debug.Log ("[CHM] requested item " + shortName + " is a " + localType + ", ignoring request to add to inventory");}
				} else {
					IAllItems foundItem = DataManager.instance.GetItemByShortName (shortName);
					CharInventory newcInv = new CharInventory ();
					newcInv.itemCount = invCount;
					newcInv.isEquipped = false;
					newcInv.itemShortName = foundItem.GetShortName ();
					// Type and short name come from the item data and not from the requested name,
					// so the stored row matches the data entry.
					newcInv.itemType = foundItem.GetType ();
					newcInv.characterId = pc;
					inv.Add (newcInv);
					newcInv.SaveAsync ();
					if (deepDebug) {Debug.Log ("[CHM] Created new character inventory item for " + shortName + " and increased by " + invCount + ", count now = " + GetItemCountByShortName (shortName));}
				}
			} else {
				if (deepDebug) {Debug.Log ("<color=red>[CHM] Inventory Count for " + shortName + " could not be found!  Ask was to increase by " + invCount);}
			} // count check for new line addition (end)
		} // does shortname exist? (end)
	} // adjust inventory count (end)

	public static int GetAbilityIndex (string abilityShortName) {
		for (int i = 0; i < ability.Count; i++) {
			if (ability [i].abilityShortName == abilityShortName) {
				return i;
			}
		}

		return -1;
	} // get ability index (end)

	/// <summary>
	/// Adds or removes an immunity, resistance or vulnerability. Any direction other than "add" is
	/// treated as a removal. Returns true only when the list changed, or on every add, even if the
	/// value was already there.
	/// </summary>
	public static bool ChangeIRV(string typeName, string valueName, string changeDirection) {
		// returns a bool if a change was made
		bool wasChange = false;

		// separate by type (immunity, resistance, vulnerability)
		if (typeName == "immunity") {
			// changeDirection can be "add" or "remove"
			if (changeDirection == "add") {
				pc.AddToList ("Immunities", valueName);
				wasChange = true;
			} else {
				// get index value of item to remove
				int listIndex = pc.Immunities.IndexOf (valueName);
				// -1 means it wasn't found
				if (listIndex >= 0) {
					pc.Immunities.RemoveAt (listIndex);
					wasChange = true;
				} else {
					// clientside attempted to remove an immunity the character doesn't have, do nothing
				}
			} // if direction is add/remove
		} else if (typeName == "resistance") {
			// changeDirection can be "add" or "remove"
			if (changeDirection == "add") {
				pc.AddToList ("Resistances", valueName);
				wasChange = true;
			} else {
				// get index value of item to remove
				IList<string> tempList = pc.Resistances;
				int listIndex = tempList.IndexOf (valueName);
				Debug.Log ("[CHM] Resistance to remove: " + valueName + " at index of: " + listIndex);
				// -1 means it wasn't found
				if (listIndex >= 0) {
					tempList.RemoveAt (listIndex);
					pc.Resistances = tempList;
					wasChange = true;
				} else {
					// clientside attempted to remove a resistance the character doesn't have, do nothing
				}
			} // if direction is add/remove
		} else if (typeName == "vulnerability") {
			// changeDirection can be "add" or "remove"
			if (changeDirection == "add") {
				pc.AddToList ("Vulnerabilities", valueName);
				wasChange = true;
			} else {
				// get index value of item to remove
				int listIndex = pc.Vulnerabilities.IndexOf (valueName);
				// -1 means it wasn't found
				if (listIndex >= 0) {
					pc.Vulnerabilities.RemoveAt (listIndex);
					wasChange = true;
				} else {
					// clientside attempted to remove a vulnerability the character doesn't have, do nothing
				}
			} // if direction is add/remove
		} // if type is immunity/resistance/vulnerability

		return wasChange;
	} // ChangeIRV

	/// <summary>
	/// Sends only the tags whose values differ from the last ones sent, which are cached in the
	/// static fields. The first call sends all three.
	/// </summary>
	public static void UpdateStandardOneSignalTags() {
		// check if any tags need updating
		bool bUpdate = false;

		// creating a tag dictionary to pass off to OSPlayerTags method
		Dictionary<string, string> tags = new Dictionary<string, string> ();

		if (OSCharName == null || OSCharName != pc.charName) {
			OSCharName = pc.charName;
			tags.Add ("charName", OSCharName);
			bUpdate = true;

			if (deepDebug) {Debug.Log ("[CHM] Updating OneSignal charName");}
		}
		if (OSCharLevel == null || OSCharLevel != pc.charLevel.ToString()) {
			OSCharLevel = pc.charLevel.ToString ();
			tags.Add ("charLevel", OSCharLevel);
			bUpdate = true;

			if (deepDebug) {Debug.Log ("[CHM] Updating OneSignal charLevel");}
		}
		if (OSAppVersion == null || OSAppVersion != GameBoss.characterVersion) {
			OSAppVersion = GameBoss.characterVersion;
			tags.Add ("appVersion", OSAppVersion);
			bUpdate = true;

			if (deepDebug) {Debug.Log ("[CHM] Updating OneSignal appVersion");}
		}

		if (bUpdate) {
			OneSignal.SendTags (tags);
			if (deepDebug) {Debug.Log ("[CHM] Updating OneSignal tags");}
		} else {
			if (deepDebug) {Debug.Log ("[CHM] No update to OneSignal tags needed");}
		}
	} // Update Standard One Signal Tags

	// PARSE COROUTINES
	// SAVE NEW CHARACTER
	IEnumerator SaveNewCharToParse (Character newCharacter, List<CharInventory> newCharInventory) {
		lastSaveAttemptTime = DateTime.UtcNow.ToString ();
		// block function from being called again during processing
		saveError = false;
		saveErrorMsg = "";
		isSaving = true;
		// clear main character declarations before a new character is loaded
		pc = null;
		inv = null;
		ability = null;
		award = null;

		// clear save object progress
		newCharSaved = false;
		newCharInvSaved = false;
		newCharRecordSaved = false;
		newCharAvatarSaved = false;
		newCharDiceSaved = false;

		// save character to backend folder as specified by the nexus
		try {
			newCharacter.SaveAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					saveError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
							saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					newCharSaved = true;
				}
			});
		} catch (InvalidOperationException err) {
			saveError = true;
			if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse Catch = " + err.Message);}
			saveErrorMsg = saveErrorMsg + "::" + err.Message;
		}
		// On failure, creation is reported through CharacterCreation, isSaving is cleared and the
		// coroutine stops.
		while (!newCharSaved) {
			if (saveError) {
				CharacterCreation.NewCharSaveError (saveError);
				isSaving = false;
				yield break;
			} else {
				yield return null;
				if (deepDebug) {Debug.Log ("[CHM] - SaveNewCharToParse - Save Character yielding");}
			}
		} // while not done saving existing character

		// loop through Inventory and add reference of character to each row
		// probably a better/easier way to do this but it currently works...
		foreach (CharInventory loopInv in newCharInventory) {
			loopInv.characterId = newCharacter;
		}

		// main CharRecord
		record = new CharRecord();
		record.characterId = newCharacter;
		record.thisWeek = GetCurrentWeek ();

		// default CharDice
		dice = new CharDice();
		dice.characterId = newCharacter;
		dice.activeDice = "000"; // default
		List<string> diceList = new List<string>() {"000"}; // default
		dice.availDice = diceList;

		// save all objects to parse asynchronously in background
		try{
			// The inventory batch, the record and the dice save in parallel. The loop below waits
			// for all of them and stops on the first reported error.
			newCharInventory.SaveAllAsync().ContinueWith(t => {
				if (t.IsFaulted) {
					saveError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator()) {
						if (enumerator.MoveNext()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
							saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					newCharInvSaved = true;
				}
			});
		} catch (InvalidOperationException err) {
			saveError = true;
			if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse Catch = " + err.Message);}
			saveErrorMsg = saveErrorMsg + "::" + err.Message;
		}
		try {
			record.SaveAsync().ContinueWith(t => {
				if (t.IsFaulted) {
					saveError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator()) {
						if (enumerator.MoveNext()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
							saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					newCharRecordSaved = true;
				}
			});
		} catch (InvalidOperationException err) {
			saveError = true;
			if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse Catch = " + err.Message);}
			saveErrorMsg = saveErrorMsg + "::" + err.Message;
		}

		// skip avatar save since it won't have anything special on new character
		newCharAvatarSaved = true;

		try {
			dice.SaveAsync().ContinueWith(t => {
				if (t.IsFaulted) {
					saveError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator()) {
						if (enumerator.MoveNext()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
							saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					newCharDiceSaved = true;
				}
			});
		} catch (InvalidOperationException err) {
			saveError = true;
			if (deepDebug) {Debug.Log ("[CHM] SaveNewCharToParse Catch = " + err.Message);}
			saveErrorMsg = saveErrorMsg + "::" + err.Message;
		}

		// pause here until inventory is saved, then move to next
		while (!(newCharInvSaved && newCharRecordSaved && newCharAvatarSaved && newCharDiceSaved)) {
			if (saveError) {
				CharacterCreation.NewCharSaveError (saveError);
				isSaving = false;
				yield break;
			}
			yield return null;
			if (deepDebug) {Debug.Log ("[CHM] - SaveNewCharToParse - Save Inventory yielding");}
		} // while not done saving Inventory & everything else (end)

		// set main character declarations
		pc = newCharacter;
		inv = newCharInventory;
		// empty ability until generated later
		ability = new List<CharAbility>();
		// empty awards due to being new character & none exist
		award = new List<CharAward>();

		// set default avatar
		DefaultCharacterAvatar ();

		// update method on character creation complete
		CharacterCreation.NewCharSaved (true);

		// Unity Analytics for campaign tracking
		if (GameBoss.unityAnalytics) {Analytics.CustomEvent ("new character created");}

		// Facebook Analytics
		FB.LogAppEvent ("characterCreated");

		//Update our OneSignal Tags with values that may not have been set at initial
		UpdateStandardOneSignalTags();

		// allow other functions to run again
		isSaving = false;
		// isCharacterLoaded is set last, after the tags and analytics, so the flag means the whole
		// create path has finished.
		isCharacterLoaded = true;
	} // SaveNewCharToParse (end)



	// SAVE EXISTING CHARACTER
	IEnumerator SaveCharToParse () {
		// one save at a time: a save asked for while another runs waits for it to finish, so the
		// two do not share the error state and isSaving
		while (isSaving) {
			yield return null;
		}
		// save the last time a save was attempted, success or fail
		lastSaveAttemptTime = DateTime.UtcNow.ToString ();
		// starting script, clear out error variables
		saveError = false;
		saveErrorMsg = "";

		isSaving = true;

		// clear save object progress
		bool pcSaved = false;
		bool invSaved = false;
		bool abilSaved = false;
		bool recordSaved = false;
		bool avatarSaved = false;
		bool awardSaved = false;
		bool diceSaved = false;

		// count the number of records being saved so the routine can wait for scuessful saves
		int invSaveCount = 0;
		int abilSaveCount = 0;
		int awardSaveCount = 0;
		// special note: charRecord & charAvatar are single save, so no need to count objects, single objects

		// save character first
		if (pc.IsDirty) {
			try {
				pc.SaveAsync ().ContinueWith (t => {
					if (t.IsFaulted) {
						saveError = true;
						using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
							if (enumerator.MoveNext ()) {
								ParseException exception = (ParseException)enumerator.Current;
								if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
								saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
							}
						}
					} else {
						pcSaved = true;
					}
				});
			} catch (InvalidOperationException err) {
				saveError = true;
				if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
				saveErrorMsg = saveErrorMsg + "::" + err.Message;
			}
			if (deepDebug) {Debug.Log ("[CHM] PC was dirty - saved");}
		} else {
			pcSaved = true;
			if (deepDebug) {Debug.Log ("[CHM] PC not dirty, save not issued");}
		} // character isDirty (end)

		// save inventory items
		int charInvRecords = inv.Count;
		int charInvRecordsSaved = 0;
		// The list must not be added to or removed from while this loop runs. The count captured
		// just above would then no longer match the rows whose saves are tracked.
		foreach (CharInventory item in inv) {
			if (item.IsDirty) {
				try {
					item.SaveAsync ().ContinueWith (t => {
						if (t.IsFaulted) {
							saveError = true;
							using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
								if (enumerator.MoveNext ()) {
									ParseException exception = (ParseException)enumerator.Current;
									if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
									saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
								}
							}
						} else {
							// This runs on the Parse task's continuation rather than in the
							// coroutine, side by side with the other rows' continuations, so the
							// count goes up atomically. The wait loop reads the total on a later frame.
							Interlocked.Increment (ref charInvRecordsSaved);
						}
					});
				} catch (InvalidOperationException err) {
					saveError = true;
					if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
					saveErrorMsg = saveErrorMsg + "::" + err.Message;
				}

				invSaveCount++;
				if (deepDebug) {Debug.Log ("[CHM] Inventory Item dirty - saved");}
			} else {
				Interlocked.Increment (ref charInvRecordsSaved);
				if (deepDebug) {Debug.Log ("[CHM] Inventory Item not dirty, save not issued");}
			} // item isDirty (end)
		} // foreach inventory item (end)

		// save ability items
		int charAbilRecords = ability.Count;
		if (deepDebug) {Debug.Log ("[CHM] Abilities to save = " + charAbilRecords);}
		int charAbilRecordsSaved = 0;
		foreach (CharAbility item in ability) {
			if (item.IsDirty) {
				if (deepDebug) {Debug.Log ("[CHM] Saving ability to backend: " + item.abilityShortName);}
				try {
					item.SaveAsync ().ContinueWith (t => {
						if (t.IsFaulted) {
							saveError = true;
							using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
								if (enumerator.MoveNext ()) {
									ParseException exception = (ParseException)enumerator.Current;
									if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
									saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
								}
							}
						} else {
							Interlocked.Increment (ref charAbilRecordsSaved);
							if (deepDebug) {Debug.Log ("[CHM] SAVED ability to backend: " + item.abilityShortName + ", " + charAbilRecordsSaved + " / " + charAbilRecords);}
						}
					});
				} catch (InvalidOperationException err) {
					saveError = true;
					if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
					saveErrorMsg = saveErrorMsg + "::" + err.Message;
				}

				abilSaveCount++;
				if (deepDebug) {Debug.Log ("[CHM] Ability Item dirty - save issued");}
			} else {
				Interlocked.Increment (ref charAbilRecordsSaved);
				if (deepDebug) {Debug.Log ("[CHM] Ability Item not dirty, save not issued - " + charAbilRecordsSaved + " / " + charAbilRecords);}
			} // item isDirty (end)
		} // foreach ability item (end)

		// save award items
		int charAwardRecords = award.Count;
		if (deepDebug) {Debug.Log ("[CHM] Awards to save = " + charAwardRecords);}
		int charAwardRecordsSaved = 0;
		foreach (CharAward item in award) {
			if (item.IsDirty) {
				if (deepDebug) {Debug.Log ("[CHM] Saving award to backend: " + item.awardShortName);}
				try {
					item.SaveAsync ().ContinueWith (t => {
						if (t.IsFaulted) {
							saveError = true;
							using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
								if (enumerator.MoveNext ()) {
									ParseException exception = (ParseException)enumerator.Current;
									if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
									saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
								}
							}
						} else {
							Interlocked.Increment (ref charAwardRecordsSaved);
							if (deepDebug) {Debug.Log ("[CHM] SAVED award to backend: " + item.awardShortName + ", " + charAwardRecordsSaved + " / " + charAwardRecords);}
						}
					});
				} catch (InvalidOperationException err) {
					saveError = true;
					if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
					saveErrorMsg = saveErrorMsg + "::" + err.Message;
				}

				awardSaveCount++;
				if (deepDebug) {Debug.Log ("[CHM] Award Item dirty - save issued");}
			} else {
				Interlocked.Increment (ref charAwardRecordsSaved);
				if (deepDebug) {Debug.Log ("[CHM] Award Item not dirty, save not issued - " + charAwardRecordsSaved + " / " + charAwardRecords);}
			} // item isDirty (end)
		} // foreach award item (end)

		// character record save
		if (record.IsDirty) {
			try {
				record.SaveAsync ().ContinueWith (t => {
					if (t.IsFaulted) {
						saveError = true;
						using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
							if (enumerator.MoveNext ()) {
								ParseException exception = (ParseException)enumerator.Current;
								if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
								saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
							}
						}
					} else {
						recordSaved = true;
					}
				});
			} catch (InvalidOperationException err) {
				saveError = true;
				if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
				saveErrorMsg = saveErrorMsg + "::" + err.Message;
			}

			if (deepDebug) {Debug.Log ("[CHM] CharRecord was dirty - saved");}
		} else {
			recordSaved = true;
			if (deepDebug) {Debug.Log ("[CHM] CharRecord not dirty, save not issued");}
		} // item isDirty (end)

		// skip avatar save since it won't have anything special on new character
		avatarSaved = true;

		// save dice
		if (dice.IsDirty) {
			try {
				dice.SaveAsync ().ContinueWith (t => {
					if (t.IsFaulted) {
						saveError = true;
						using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
							if (enumerator.MoveNext ()) {
								ParseException exception = (ParseException)enumerator.Current;
								if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse isFaulted = " + exception.Code + " " + exception.Message);}
								saveErrorMsg = saveErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
							}
						}
					} else {
						diceSaved = true;
					}
				});
			} catch (InvalidOperationException err) {
				saveError = true;
				if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse Catch = " + err.Message);}
				saveErrorMsg = saveErrorMsg + "::" + err.Message;
			}

			if (deepDebug) {Debug.Log ("[CHM] CharDice was dirty - saved");}
		} else {
			diceSaved = true;
			if (deepDebug) {Debug.Log ("[CHM] CharDice not dirty, save not issued");}
		} // item isDirty (end)

		// check if there's an error from saving that prevents continuation
		if (!saveError) {
			// pause here until inventory is saved, then move to next
			while (!(invSaved && abilSaved && pcSaved && recordSaved && avatarSaved && awardSaved && diceSaved)) {
				// stop waiting if a pending save failed
				if (saveError) {
					// isSaving must be cleared on this early exit too, or callers that check it
					// would treat the manager as busy forever.
					isSaving = false;
					yield break;
				}
				// check for cross error between save status & data counts
				if (!invSaved && charInvRecordsSaved == charInvRecords) {
					invSaved = true;
				}
				if (!abilSaved && charAbilRecordsSaved == charAbilRecords) {
					abilSaved = true;
				}
				if (!awardSaved && charAwardRecordsSaved == charAwardRecords) {
					awardSaved = true;
				}
				yield return null;
				if (deepDebug) {Debug.Log ("[CHM] SaveCharToParse - yielding, inv = " + invSaved + ", abil = " + abilSaved + ", pc = " + pcSaved + ", record = " + recordSaved + ", avatar = " + avatarSaved + ", award = " + awardSaved + ", dice = " + diceSaved);}
			} // if inventory save is non-existent or finished, continue

			// save new finished save timestamp
			lastSuccessfulSaveTime = DateTime.UtcNow.ToString ();

			// Unity Analytics for campaign tracking
			if (GameBoss.unityAnalytics) {Analytics.CustomEvent ("character saved");}

			// Facebook Analytics
			FB.LogAppEvent ("characterSaved");

			//Update our OneSignal Tags with values that may not have been set at initial
			UpdateStandardOneSignalTags();
		} // check if there's an error from saving that prevents continuation (end)

		// allow other functions to run again
		isSaving = false;
	} // SaveChar to Parse (end)


	// LOAD CHARACTER
	IEnumerator LoadCharFromParse (string charObjectId) {
		// clear old error values prior to starting
		loadError = false;
		loadErrorMsg = "";

		// initialize local character record variables
		characterLoadFinished = false;
		inventoryLoadFinished = false;
		abilityLoadFinished = false;
		recordLoadFinished = false;
		avatarLoadFinished = false;
		awardLoadFinished = false;
		diceLoadFinished = false;

		// set local variables
		pc = new Character ();
		inv = new List<CharInventory> ();
		ability = new List<CharAbility> ();
		award = new List<CharAward> ();
		record = new CharRecord ();
		dice = new CharDice ();

		// load parse query for Character
		var charQuery = new ParseQuery<Character> ();
		try {
			charQuery.GetAsync (charObjectId).ContinueWith (t => {
				if (t.IsFaulted) {
					loadError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (Character) isFaulted = " + exception.Code + " " + exception.Message);}
							loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					pc = t.Result;
					if (deepDebug) {
						Debug.Log ("[CHM] Character object loaded to chm.pc, object = " + pc.ObjectId + ", name = " + pc.charName);
						Debug.Log ("[CHM] weapon proficieny count = " + pc.weaponProficiencies.Count + ", armor proficieny count = " + pc.armorProficiencies.Count);
					}

					// testing for troubelshooting an issue with element tracker
					if (pc.tempResistances.Count > 0) {
						if (deepDebug) {Debug.Log ("[CHM] tempResistances Count = " + pc.tempResistances.Count);}
						// Assigning a new list rather than clearing the old one makes Parse see a
						// change to the field, so the emptied list reaches the backend on the next
						// save.
						pc.tempResistances = new List<string>();
					}
					if (pc.tempVulnerabilities.Count > 0) {
						if (deepDebug) {Debug.Log ("[CHM] tempVulnerabilities Count = " + pc.tempVulnerabilities.Count);}
						pc.tempVulnerabilities = new List<string>();
					}
					if (pc.tempImmunities.Count > 0) {
						if (deepDebug) {Debug.Log ("[CHM] tempImmunities Count = " + pc.tempImmunities.Count);}
						pc.tempImmunities = new List<string>();
					}

					characterLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (Character) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// pause here until character object is loaded, then move to next
		while (!characterLoadFinished) {
			if (loadError) {
				CharacterSelectionMenu.UpdateCharacterLoadError (loadError);
				yield break;
			} else {
				yield return null;
				if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse - character load yielding");}
			}
		} // while character load conditions not finished

		// load parse query for CharInventory
		var invQuery = new ParseQuery<CharInventory> ().WhereEqualTo ("characterId", pc);
		try {
			invQuery.FindAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					loadError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharInventory) isFaulted = " + exception.Code + " " + exception.Message);}
							loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					// iterate through returned inventory rows to add
					IEnumerable<CharInventory> loadInv = t.Result;
					foreach (CharInventory invCell in loadInv) {
						// add to list
						inv.Add (invCell);
					}
					if (deepDebug) {Debug.Log ("[CHM] Inventory objects loaded to chm.inv = " + inv.Count);}
					inventoryLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharInventory) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// load parse query for CharAbility
		var abilQuery = new ParseQuery<CharAbility> ().WhereEqualTo ("characterId", pc);
		try {
			abilQuery.FindAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					loadError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharAbility) isFaulted = " + exception.Code + " " + exception.Message);}
							loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					// iterate through returned ability rows to add
					IEnumerable<CharAbility> loadAbil = t.Result;
					foreach (CharAbility abilCell in loadAbil) {
						// add to list
						ability.Add (abilCell);
					}
					if (deepDebug) {Debug.Log ("[CHM] Ability objects loaded to chm.ability = " + ability.Count);}
					abilityLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharAbility) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// load parse query for CharAward
		var awardQuery = new ParseQuery<CharAward> ().WhereEqualTo ("characterId", pc);
		try {
			awardQuery.FindAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					loadError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharAward) isFaulted = " + exception.Code + " " + exception.Message);}
							loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					// iterate through returned award rows to add
					IEnumerable<CharAward> loadAward = t.Result;
					foreach (CharAward awardCell in loadAward) {
						// add to list
						award.Add (awardCell);
					}
					if (deepDebug) {Debug.Log ("[CHM] Award objects loaded to chm.award = " + award.Count);}
					awardLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharAward) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// load parse query for CharRecord
		var recordQuery = new ParseQuery<CharRecord> ().WhereEqualTo ("characterId", pc);
		try {
			recordQuery.FirstAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharRecord) isFaulted = " + exception.Code + " " + exception.Message);}
							ParseException.ErrorCode errCode = exception.Code;
							// A missing record is not an error. Characters made before records
							// existed have none. The empty CharRecord created above is kept, and
							// PCFieldCheck links it and sets the week.
							if (errCode.ToString () == "ObjectNotFound") {
								recordLoadFinished = true;
							} else {
								loadError = true;
								loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
							}
						}
					}
				} else {
					// successfully returned
					record = t.Result;
					if (deepDebug) {Debug.Log ("[CHM] CharRecord object loaded to chm.record, object = " + record.ObjectId + ", name = " + pc.charName);}
					recordLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharRecord) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// CharAvatar is set to true, returning most likely default then going to query for avatar creator
		avatarLoadFinished = true;

		// load parse query for CharDice
		var diceQuery = new ParseQuery<CharDice> ().WhereEqualTo ("characterId", pc);
		try {
			diceQuery.FirstAsync ().ContinueWith (t => {
				if (t.IsFaulted) {
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharDice) isFaulted = " + exception.Code + " " + exception.Message);}
							ParseException.ErrorCode errCode = exception.Code;
							// A missing dice row is handled the same way as a missing record.
							// PCFieldCheck later fills in the default die.
							if (errCode.ToString () == "ObjectNotFound") {
								diceLoadFinished = true;
							} else {
								loadError = true;
								loadErrorMsg = loadErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
							}
						}
					}
				} else {
					// successfully returned
					dice = t.Result;
					if (deepDebug) {Debug.Log ("[CHM] CharDice object loaded to chm.dice, object = " + dice.ObjectId + ", name = " + pc.charName);}
					diceLoadFinished = true;
				}
			});
		} catch (InvalidOperationException err) {
			loadError = true;
			if (deepDebug) {Debug.Log ("[CHM] LoadCharFromParse (CharDice) Catch = " + err.Message);}
			loadErrorMsg = loadErrorMsg + "::" + err.Message;
		}

		// pause here until inventory is saved, then move to next
		while (!(inventoryLoadFinished && abilityLoadFinished && recordLoadFinished && avatarLoadFinished && awardLoadFinished && diceLoadFinished)) {
			if (loadError) {
				CharacterSelectionMenu.UpdateCharacterLoadError (loadError);
				yield break;
			}
			yield return null;
			if (deepDebug) {Debug.Log ("[CHM] Character Load - yielding, characterLoad " + characterLoadFinished + ", inventoryLoad " + inventoryLoadFinished + ", abilityLoad " + abilityLoadFinished + ", awardLoad " + awardLoadFinished +  ", diceLoad " + diceLoadFinished);}
		} // while Inventory load conditions not finished

		// set default avatar
		DefaultCharacterAvatar ();

		// update any field discrepancies that may exist on character object
		PCFieldCheck ();

		// check local app version against what character object has listed
		if (pc.charVersion != GameBoss.characterVersion) {
			CharVersionUpdate ();
		}

		// update method on character load complete
		CharacterSelectionMenu.UpdateCharacterLoaded (true);

		// save new load timestamp
		lastSuccessfulLoadTime = DateTime.UtcNow.ToString ();

		// Unity Analytics for campaign tracking
		if (GameBoss.unityAnalytics) {Analytics.CustomEvent ("character loaded");}

		// Facebook Analytics
		FB.LogAppEvent ("characterLoaded");

		// let other scripts know the character loading process is complete
		isCharacterLoaded = true;
	} // LoadChar from Parse (end)


	// DELETE EXISTING CHARACTER
	IEnumerator MarkCharDeleted (string charObjectId) {
		// clear old error values prior to starting
		deleteError = false;
		deleteErrorMsg = "";

		bool updateFinished = false;

		// load parse query for Character
		var charQuery = new ParseQuery<Character> ();
		try {
			charQuery.GetAsync (charObjectId).ContinueWith (t => {
				if (t.IsFaulted) {
					deleteError = true;
					using (IEnumerator<Exception> enumerator = t.Exception.InnerExceptions.GetEnumerator ()) {
						if (enumerator.MoveNext ()) {
							ParseException exception = (ParseException)enumerator.Current;
							if (deepDebug) {Debug.Log ("[CHM] MarkCharDeleted isFaulted = " + exception.Code + " " + exception.Message);}
							deleteErrorMsg = deleteErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
						}
					}
				} else {
					// character object returned, 
					Character delChar = t.Result;
					if (deepDebug) {Debug.Log ("[CHM] Character object to delete found");}

					delChar.charStatus = "deleted";
					try {
						delChar.SaveAsync().ContinueWith(s => {
							if (s.IsFaulted) {
								deleteError = true;
								using (IEnumerator<Exception> enumerator = s.Exception.InnerExceptions.GetEnumerator()) {
									if (enumerator.MoveNext()) {
										ParseException exception = (ParseException)enumerator.Current;
										if (deepDebug) {Debug.Log ("[CHM] MarkCharDeleted isFaulted = " + exception.Code + " " + exception.Message);}
										deleteErrorMsg = deleteErrorMsg + "::" + exception.Code.ToString () + " - " + exception.Message;
									}
								}
							} else {
								if (deepDebug) {Debug.Log ("[CHM] Character marked as deleted");}
								updateFinished = true;
							}
						});
					} catch (InvalidOperationException err) {
						deleteError = true;
						if (deepDebug) {Debug.Log ("[CHM] MarkCharDeleted Catch = " + err.Message);}
						deleteErrorMsg = deleteErrorMsg + "::" + err.Message;
					}
				}
			});
		} catch (InvalidOperationException err) {
			deleteError = true;
			if (deepDebug) {Debug.Log ("[CHM] MarkCharDeleted Catch = " + err.Message);}
			deleteErrorMsg = deleteErrorMsg + "::" + err.Message;
		}

		// pause here until character object is loaded, then move to next
		while (!updateFinished) {
			if (deleteError) {
				CharacterSelectionMenu.UpdateCharacterDeleteError (deleteError);
				yield break;
			} else {
				yield return null;
				if (deepDebug) {Debug.Log ("[CHM] Character Delete - yielding");}
			}
		} // if Inventory load conditions not finished

		// update method on character delete complete
		CharacterSelectionMenu.UpdateCharacterDeleted (true);

		// Unity Analytics for campaign tracking
		if (GameBoss.unityAnalytics) {Analytics.CustomEvent ("character deleted");}

		// Facebook Analytics
		FB.LogAppEvent ("characterDeleted");
	} // Mark Character Deleted In Parse (end)

	// login information for scenemanager tracking purposes
	public static bool GetChmStatus () {
		return isAwake;
	}

	public static bool GetIsSaveError () {
		return saveError;
	}

	public static bool GetIsLoadError () {
		return loadError;
	}

	public static string GetSaveErrorMsg () {
		return saveErrorMsg;
	}


	// START & cancel RAGE
	public static bool StartCharacterRage () {
		// returns if player reached out for rage start and recieved back affirmative or deined

		if (deepDebug) {Debug.Log ("[CHM] Start Rage Requested");}

		// find index for rage ability
		int abilityIndex = GetAbilityIndex ("battle rage 1");

		// check against cooldown (counter)
		if (abilityIndex >= 0 && ability [abilityIndex].abilityCountCurrent > 0) {

			// reduce char ability based on current rank
			ability [abilityIndex].abilityCountCurrent -= 1;

			// set cooldown time if not previous ability has recovered from use
			if (ability [abilityIndex].abilityLastUsed == null || ability [abilityIndex].abilityLastUsed == string.Empty) {
				// set last used if it is string empty
				ability [abilityIndex].abilityLastUsed = DateTime.UtcNow.ToString ();

				// set timer local push notification to int min * 60 to get seconds
				string notificeID = MrNotifier.MNCreateLocalNotification(GameBoss.rageRecoveryTime*60, string.Format(LocalizationManager.instance.GetLocalizedValue("alertAbilityRecovery"), pc.charName, "battle rage"));
				GameBoss.rageNotifyID = notificeID;
			}

			// add any temp ability changes needed
			pc.AddRangeToList ("tempResistances", new string[] {"slashing", "piercing", "bludgeoning"});

			// add rage timer stamp
			GameBoss.rageStart = DateTime.UtcNow;
			GameBoss.isRaging = true;

			if (deepDebug) {Debug.Log ("[CHM] Start Rage Request TRUE");}

			// then save new character
			instance.SaveChar ();

			// return true if conditions are met
			return true;
		} // rage available check (end)

		if (deepDebug) {Debug.Log ("[CHM] Start Rage Request FALSE");}

		// defaults to cooldown not ready
		return false;
	} // Start Character Rage (end)


	/// <summary>
	/// Returns false if rage was not active, so a repeated stop does not save again.
	/// </summary>
	public static bool StopCharacterRage () {
		// returns if rage was ended or wasn't anyway
		if (deepDebug) {Debug.Log ("[CHM] Stop Rage Requested");}

		if (GameBoss.isRaging) {
			GameBoss.isRaging = false;
			GameBoss.rageStart = null;

			// remove temp element resistances
			pc.RemoveAllFromList ("tempResistances", new string[] {"slashing", "piercing", "bludgeoning"});

			if (deepDebug) {Debug.Log ("[CHM] Stop Rage Request TRUE");}

			// first save new character
			instance.SaveChar ();

			// return true if conditions are met
			return true;
		} // rage available check (end)

		if (deepDebug) {Debug.Log ("[CHM] Stop Rage Request FALSE");}

		// default to rage was inactive
		return false;
	} // stop character rage (end)


	// DEFAULT CHARACTER AVATAR
	static void DefaultCharacterAvatar () {
		avatar = new CharAvatar ();

		avatar.baseMesh = "baseNormal";

		if (pc.charGender == "Male") {
			avatar.baseMaterial = "Players/Clothes/Male/Male White Casual 07C";
			avatar.hair = "Players/Hair/Male/Hair Male 01 Brown";
		} else {
			avatar.baseMaterial = "Players/Clothes/Female/Female White Casual 07B";
			avatar.hair = "Players/Hair/Female/Hair Female 01 Brown";
		}

		if (pc.charRace == "Elf") {
			avatar.ears = "Players/Ears/Elf Ears White 01";
		}

	} // default character avatar (end)



	public static bool GetCharLoaded () {
		return isCharacterLoaded;
	}

	/// <summary>
	/// Returns -1 when the award is not owned. GetAwardBonusHit treats that the same as a low rank.
	/// </summary>
	public static int GetAwardRank(string awardName) {
		// defaults to -1 if none found
		int rank = -1;

		if (award.Exists (x => x.awardShortName == awardName)) {
			// update existing award progress
			int awardIndex = award.FindIndex (x => x.awardShortName == awardName);

			rank = award [awardIndex].awardRank;
		}
		return rank;
	} // get award rank (end)

	/// <summary>
	/// A mob type maps to its award. Rank 5 or higher gives +2 to hit, rank 3 or 4 gives +1, and
	/// anything else, including an unknown type or an award not owned, gives 0.
	/// </summary>
	public static int GetAwardBonusHit(string mobType) {
		// temp defaults to 0 - quick fix was done for challenge boss fight edge cases
		int bonus = 0;
		// grab special award based on mob type
		string awardType = string.Empty;
		if (mobType == "plant") {
			awardType = "lumberjack";
		} else if (mobType == "demon") {
			awardType = "exorcist";
		} else if (mobType == "elemental") {
			awardType = "elementalist";
		} else if (mobType == "monster") {
			awardType = "monster hunter";
		} else if (mobType == "undead") {
			awardType = "holy avenger";
		} else if (mobType == "goblinoid") {
			awardType = "goblin boss";
		} else if (mobType == "humanoid") {
			awardType = "vigilante";
		} else if (mobType == "beast") {
			awardType = "beast master";
		}

		// if award found, check rank & give modifier
		if (awardType != string.Empty) {
			int rank = GetAwardRank (awardType);
			// thresholds 5, 3, or 0
			if (rank >= 5) {
				bonus = 2;
			} else if (rank >= 3) {
				bonus = 1;
			} else {
				bonus = 0;
			}
		} // if found (end)

		return bonus;
	} // get award bonus to hit (end)

	public static void IncrementTownVisit(string _objectid) {
		if (_objectid != string.Empty && _objectid != null) {
			ParseQuery<GeoTown> query = new ParseQuery<GeoTown> ();
			query.GetAsync (_objectid).ContinueWith (t => {
				GeoTown townResult = t.Result;
				// Increment asks the backend to add to the counter rather than writing back a
				// value read on this device, so visits from other players in the meantime are not
				// overwritten.
				townResult.Increment ("timesVisited");
				townResult.SaveAsync ();
			});
		}
	} // Increment Town Visit (end)
} // chm class (end)
