/*
 * Fills one leaderboard row's name, value and rank display, bolding the text and tinting the
 * background when the row is the current player. Ranks 1 to 3 show a trophy sprite, loaded from
 * Resources on first use and cached in the shared GameBoss.spriteObjects dictionary under its
 * resource path; later ranks show a numbered label instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderItem : MonoBehaviour {

	public Text nameText;
	public Text valueText;
	public Image rankImage;
	public Text rankText;
	public RawImage backgroundImage;

	string firstPlace = "Icons/UI/trophy_gold";
	string secondPlace = "Icons/UI/trophy_silver";
	string thirdPlace = "Icons/UI/trophy_bronze";
	string highlightColor = "#FFD81EFF";

	public void Setup (int listItemNumber, string listItemName, string listItemValue, bool thisPlayer) {
		if (thisPlayer) {
			Color highlightCol;
			ColorUtility.TryParseHtmlString(highlightColor, out highlightCol);
			backgroundImage.color = highlightCol;
		}

		// Rank 7 becomes "7." or, for the player, "<b>7.</b>". Ranks of 0 or below match no branch
		// and leave the rank text and image as they were.
		if (listItemNumber > 3) {
			if (thisPlayer) {
				rankText.text = "<b>" + listItemNumber.ToString()+ ".</b>";
			} else {
				rankText.text = listItemNumber.ToString () + ".";
			}
			rankImage.enabled = false;
		} else if (listItemNumber == 1) {
			rankText.text = string.Empty;
			// Checking the cache first means Resources.Load runs once per path across all rows,
			// and Add never meets an existing key.
			if (!GameBoss.spriteObjects.ContainsKey (firstPlace)) {
				Sprite temp = Resources.Load<Sprite> (firstPlace);
				GameBoss.spriteObjects.Add (firstPlace, temp);
			}
			rankImage.sprite = GameBoss.spriteObjects [firstPlace];
		} else if (listItemNumber == 2) {
			rankText.text = string.Empty;
			if (!GameBoss.spriteObjects.ContainsKey (secondPlace)) {
				Sprite temp = Resources.Load<Sprite> (secondPlace);
				GameBoss.spriteObjects.Add (secondPlace, temp);
			}
			rankImage.sprite = GameBoss.spriteObjects [secondPlace];
		} else if (listItemNumber == 3) {
			rankText.text = string.Empty;
			if (!GameBoss.spriteObjects.ContainsKey (thirdPlace)) {
				Sprite temp = Resources.Load<Sprite> (thirdPlace);
				GameBoss.spriteObjects.Add (thirdPlace, temp);
			}
			rankImage.sprite = GameBoss.spriteObjects [thirdPlace];
		}

		if (thisPlayer) {
			nameText.text = "<b>" + listItemName + "</b>";
		} else {
			nameText.text = listItemName;
		}

		if (thisPlayer) {
			valueText.text = "<b>" + listItemValue + "</b>";
		} else {
			valueText.text = listItemValue;
		}
	}
}
