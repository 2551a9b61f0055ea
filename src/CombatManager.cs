using UnityEngine;

/// <summary>
/// The combat scene: a fight in turns between the character and the mob handed over by GameBoss.
/// </summary>
public class CombatManager : MonoBehaviour
{
    public static CombatManager instance;

    private bool isAwake = false;

    void Awake()
    {
        instance = this;
        isAwake = true;
    }

    public bool GetIsAwake()
    {
        return isAwake;
    }

    public void StartNewCombat() { throw new System.NotImplementedException("Combat"); }
    public void BuildItemScreen(string listName, string shortName) { throw new System.NotImplementedException("Combat"); }
    public void ShowItemScreen() { throw new System.NotImplementedException("Combat"); }
    public void CharSpell(string shortName) { throw new System.NotImplementedException("Combat"); }
    public void CharSpellAllClose() { throw new System.NotImplementedException("Combat"); }
    public void CharUseCloseAll() { throw new System.NotImplementedException("Combat"); }
    public void RemotePopUpMessage(string message) { throw new System.NotImplementedException("Combat"); }
    public void RollResult(int diceIndex, int value) { throw new System.NotImplementedException("Combat"); }
    public void SetDicePanel(bool state) { throw new System.NotImplementedException("Combat"); }
    public void SetRolling(bool state) { throw new System.NotImplementedException("Combat"); }
}
