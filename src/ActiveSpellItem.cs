/*
 * Fills a spell row's name and icon from a SpellItem. The icon sprite is loaded from Resources
 * once per short name and then reused from GameBoss.spriteObjects.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveSpellItem : MonoBehaviour {

    public Image spellImage;
    public Text spellName;

    public void SetupPrefab(SpellItem _spell) {

        // icon and name
        spellName.text = _spell.itemName;
        if (!GameBoss.spriteObjects.ContainsKey(_spell.itemShortName)) {
            Sprite sprite = Resources.Load <Sprite> (_spell.itemIcon); 
            GameBoss.spriteObjects.Add(_spell.itemShortName, sprite);
        }
        spellImage.sprite = GameBoss.spriteObjects[_spell.itemShortName];
    
    }

}
