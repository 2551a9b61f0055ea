/*
 * Static dice and rules arithmetic: stat modifiers, dice rolls drawn from one shared
 * System.Random, per-level hit points, and integer divisions that round up or give a capped
 * percentage.
 */
using UnityEngine;

public static class GameCalc
{
    public static int StatMod(int stat)
    {
        // Each two points moves the modifier by one, and 10–11 gives 0. For example, 15 falls in
        // the below-16 band and gives 2. Results stay between -5 (below 2) and 10 (30 and up).
        if (stat < 2) 
            return -5;
        else if (stat < 4)
            return -4;
        else if (stat < 6)
            return -3;
        else if (stat < 8)
            return -2;
        else if (stat < 10)
            return -1;
        else if (stat < 12)
            return 0;
        else if (stat < 14)
            return 1;
        else if (stat < 16)
            return 2;
        else if (stat < 18)
            return 3;
        else if (stat < 20)
            return 4;
        else if (stat < 22)
            return 5;
        else if (stat < 24)
            return 6;
        else if (stat < 26)
            return 7;
        else if (stat < 28)
            return 8;
        else if (stat < 30)
            return 9;
        else if (stat > 29)
            return 10;
        else
            return 0;
    }

    public const float feetToMeters = 0.3048f;

    static System.Random rnd = new System.Random();
    static bool deepDebug = false;
    

    public static int DiceRoll(int count, int size, int bonus)
    {
        if (deepDebug)
            Debug.Log("[GameCalc] Rolling " + count + "d" + size + " +" + bonus);

        int total = 0;
        int rolled = 0;

        for (int ii = 0; ii < count; ii++)
        {
            // Next's upper bound is exclusive, so each die gives 1 to size. 2d6 with bonus 3
            // totals 5 to 15, and a count of zero or less returns just the bonus.
            rolled = rnd.Next(1, size + 1);
            total = total + rolled;
            if (deepDebug)
                Debug.Log("[GameCalc] d" + size + " Roll " + (ii + 1) + " = " + rolled + " : subtotal = " + total);
        }

        total = total + bonus;

        if (deepDebug)
            Debug.Log("[GameCalc] Total Dice: " + (total - bonus) + " + " + bonus + " = " + total);

        return total;
    }

    public static int AbilityRoll(int bonus)
    {
        return DiceRoll(1, 20, bonus);
    }

    public static int HPforLevel(int charLevel)
    {
        int hpResult = 0;

        // Level 1 grants 8 hit points; every other level, including zero or negative, grants 1.
        if (charLevel == 1)
        {
            hpResult = 8;
        }
        else
        {
            hpResult = 1;
        }

        return hpResult;
    }

    public static int PercentileRoll()
    {
        int r = 0;

        r = DiceRoll(1, 100, 0);

        if (deepDebug)
            Debug.Log("[GameCalc] Percentile Roll result is " + r);

        return r;
    }

    public static int IntDivRndUp(int div1, int div2)
    {
        if (div2 == 0 || div1 == 0)
        {
            return 0;
        }

        int ret = div1 / div2;
        // Integer division truncates, so a nonzero remainder bumps the result: 7/2 gives 3, then
        // 4.
        if (ret >= 0 && (div1 % div2) != 0) ret++;

        return ret;
    }

    public static int IntDivPct(int div1, int div2)
    {
        if (div2 == 0 || div1 == 0)
        {
            return 0;
        }

        float fDiv = ((float)div1 / div2) * 100;
        int ret = (int)fDiv;
        // Percentages above 100 are capped: 1 of 3 gives 33, and 5 of 4 gives 100.
        if (ret > 100) ret = 100;

        return ret;
    }
}
