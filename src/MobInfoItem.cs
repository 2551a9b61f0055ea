/*
 * Binds one mob row in the combat UI. SetupPrefab fills the name, the cached icon and the health
 * bar, and stores the mob and its combat index. UpdateHealthBar then re-reads the stored mob's HP
 * and shows the status image once HP drops below 1, so SetupPrefab must run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobInfoItem : MonoBehaviour {

    public Text mobName;
    public Slider mobHealth;
    public GameObject mobStatusImage;
    public Image mobImage;
    /// <summary>
    /// Combat index passed in by the caller at setup, kept so the row can be matched to its mob.
    /// </summary>
    public int combatMobIndex;

    private MobItem thisMob;

    public void SetupPrefab(MobItem _mob, int _index) {

        // icon and name
        mobName.text = _mob.mobName;
        if (!GameBoss.spriteObjects.ContainsKey(_mob.mobShortName)) {
            Sprite sprite = Resources.Load <Sprite> (_mob.mobIcon); 
            GameBoss.spriteObjects.Add(_mob.mobShortName, sprite);
        }
        mobImage.sprite = GameBoss.spriteObjects[_mob.mobShortName];
        // The health bar runs from 0 to 100, the percentage that IntDivPct gives.
        mobHealth.value = GameCalc.IntDivPct(_mob.currentHP, _mob.maxHP);

        // combatmob identifier
        combatMobIndex = _index;

        // save mobitem reference
        thisMob = _mob;
    
    }

    public void UpdateHealthBar() {

        mobHealth.value = GameCalc.IntDivPct(thisMob.currentHP, thisMob.maxHP);
        // The status image is only switched on here; SetStatusImage is the way to switch it off
        // again.
        if (thisMob.currentHP < 1) {
            mobStatusImage.SetActive(true);
        }

    }

    public void SetStatusImage(bool _state) {
        mobStatusImage.SetActive(_state);
    }

}
