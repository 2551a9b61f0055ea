/*
 * Drives one cell of the award grid. SetupGrid looks up the award's definition index and the
 * player's earned rank, shows the matching icon and title, and wires the button. A click spawns an
 * AwardDetail panel inside the shared detail screen and passes it the same two indexes. SetupGrid
 * must run before any click, since it sets the indexes and the parent that the click handler uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwardGrid : MonoBehaviour {
    public Image awardIcon;
    public Button gridButton;
    public Text itemName;
    public GameObject awardDetailPrefab;

    private int currentRank = 0;

    private int awardIndex = 0;
    private int chmIndex = 0;
    private GameObject detailScreenContent;

    public void SetupGrid(string awardShortName, GameObject detailScreen) {

        currentRank = 0;
        awardIndex = DataManager.instance.GetAwardIndex(awardShortName);

        detailScreenContent = detailScreen;

        chmIndex = -1;
        // The scan does not stop at a match, so if chm.award holds the same short name twice the
        // last entry's rank and index win; with no match chmIndex stays -1, which AwardDetail
        // reads as not yet achieved.
        for(int i = 0; i < chm.award.Count; i++) {
            if(chm.award[i].awardShortName == awardShortName) {
                currentRank = chm.award[i].awardRank;
                chmIndex = i;
            }
        }

        if(currentRank > 0) {
            if(!GameBoss.spriteObjects.ContainsKey(DataManager.instance.GetAwardRankImage(awardIndex, currentRank))) {
                Sprite sprite = Resources.Load<Sprite>(DataManager.instance.GetAwardRankImage(awardIndex, currentRank));
                GameBoss.spriteObjects.Add(DataManager.instance.GetAwardRankImage(awardIndex, currentRank), sprite);
            }
            awardIcon.sprite = GameBoss.spriteObjects[DataManager.instance.GetAwardRankImage(awardIndex, currentRank)];
            itemName.text = DataManager.instance.GetAwardTitle(awardShortName, currentRank).ToUpper();
        } else {
            if(!GameBoss.spriteObjects.ContainsKey(GameBoss.defaultAwardRankZeroIcon)) {
                Sprite sprite = Resources.Load<Sprite>(GameBoss.defaultAwardRankZeroIcon);
                GameBoss.spriteObjects.Add(GameBoss.defaultAwardRankZeroIcon, sprite);
            }
            awardIcon.sprite = GameBoss.spriteObjects[GameBoss.defaultAwardRankZeroIcon];
            itemName.text = "??????";
        }

        gridButton.onClick.AddListener(HandleAwardGridClick);
    }

    public void HandleAwardGridClick() {
        ExpMainMenu.instance.AwardGridButton();

        // A new panel is instantiated under detailScreenContent on every click, before the detail
        // screen is activated.
        GameObject _awardDetail = GameObject.Instantiate(awardDetailPrefab, detailScreenContent.transform);
        AwardDetail _awardDetailComponent = _awardDetail.GetComponent<AwardDetail>();

        _awardDetailComponent.SetupDetailScreen(awardIndex, chmIndex);
        detailScreenContent.SetActive(true);
    }
}
