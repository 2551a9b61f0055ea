/*
 * Fills one award's detail panel from the award definitions in DataManager and the player's earned
 * entries in chm.award. SetupDetailScreen resets every field, then writes the achieved date or a
 * not-yet-achieved note. It sets the progress bar toward the next rank and appends the description
 * and any bonus of the current rank. Icon and title follow the current rank, with a placeholder
 * icon and "??????" for rank 0, and icons are loaded once into the shared GameBoss.spriteObjects
 * cache keyed by resource path.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwardDetail : MonoBehaviour {
    public Image awardIcon;
    public Text itemName;
    public Text dateText;
    public Text descriptionText;
    public Slider awardProgress;

    /// <summary>
    /// A negative chmIndexValue means the player holds no entry for this award, so the current rank
    /// stays 0.
    /// </summary>
    public void SetupDetailScreen(int awardIndexValue, int chmIndexValue) {
        int currentRank = 0;
        int nextRank = 0;

        itemName.text = string.Empty;
        descriptionText.text = string.Empty;
        dateText.text = LocalizationManager.instance.GetLocalizedValue("rankAchieved");
        awardProgress.value = 0;

        int currentValue = 0;
        int nextValue = 0;

        if(chmIndexValue >= 0) {
            currentRank = chm.award[chmIndexValue].awardRank;
            // DateTime.Parse throws on a string it cannot read; "f" formats as long date and short
            // time.
            dateText.text += System.DateTime.Parse(chm.award[chmIndexValue].awardDate).ToString("f");
        } else {
            dateText.text += LocalizationManager.instance.GetLocalizedValue("notYetAchieved");
        }

        if(awardIndexValue >= 0) {
            // A next rank exists while currentRank is below the number of defined ranks; otherwise
            // nextRank equals currentRank and the bar block is skipped.
            if(currentRank < DataManager.awardData.items[awardIndexValue].awardRanks.Count) {
                nextRank = currentRank + 1;
            } else {
                nextRank = currentRank;
            }

            int pctAward = 100;

            if(nextRank > currentRank) {
                int awardNextIndex = DataManager.instance.GetAwardRankIndex(DataManager.awardData.items[awardIndexValue].awardShortName, nextRank);
                // The bar takes the lowest percentage over all requirements of the next rank, so
                // the requirement furthest behind decides it: if IntDivPct gives 50 for one and 75
                // for another, the value is 50.
                foreach(var item in DataManager.awardData.items[awardIndexValue].awardRanks[awardNextIndex].rankReqs) {
                    // Reset on each pass so a requirement missing from chm.record counts as 0
                    // instead of keeping the previous requirement's value.
                    currentValue = 0;
                    chm.record.TryGetValue(item.Key, out currentValue);
                    nextValue = item.Value;
                    int pctReq = GameCalc.IntDivPct(currentValue, nextValue);
                    if(pctReq < pctAward) {
                        pctAward = pctReq;
                    }
                }
                awardProgress.value = pctAward;
            }
        }

        descriptionText.text = LocalizationManager.instance.GetLocalizedValue(DataManager.awardData.items[awardIndexValue].awardShortName + "Description");
        // The bonus shown belongs to the current rank, and a negative index from GetAwardRankIndex
        // skips it.
        int rankIndex = DataManager.instance.GetAwardRankIndex(DataManager.awardData.items[awardIndexValue].awardShortName, currentRank);
        if(rankIndex >= 0) {
            if(DataManager.awardData.items[awardIndexValue].awardRanks[rankIndex].rankBonus != null) {
                descriptionText.text += "\n\nAchievement Bonus:\n" + DataManager.awardData.items[awardIndexValue].awardRanks[rankIndex].rankBonus;
            }
        }

        if(currentRank > 0) {
            if(!GameBoss.spriteObjects.ContainsKey(DataManager.instance.GetAwardRankImage(awardIndexValue, currentRank))) {
                Sprite sprite = Resources.Load<Sprite>(DataManager.instance.GetAwardRankImage(awardIndexValue, currentRank));
                GameBoss.spriteObjects.Add(DataManager.instance.GetAwardRankImage(awardIndexValue, currentRank), sprite);
            }
            awardIcon.sprite = GameBoss.spriteObjects[DataManager.instance.GetAwardRankImage(awardIndexValue, currentRank)];
            itemName.text = DataManager.instance.GetAwardTitle(DataManager.awardData.items[awardIndexValue].awardShortName, currentRank).ToUpper();
        } else {
            if(!GameBoss.spriteObjects.ContainsKey(GameBoss.defaultAwardRankZeroIcon)) {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.defaultAwardRankZeroIcon);
                GameBoss.spriteObjects.Add(GameBoss.defaultAwardRankZeroIcon, sprite);
            }
            awardIcon.sprite = GameBoss.spriteObjects[GameBoss.defaultAwardRankZeroIcon];
            itemName.text = "??????";
        }
    }
}
