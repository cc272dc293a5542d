/*
 * Holds one player's answer (option, index, response time) as custom network data. Answers order
 * by option, then by speed, and score points by speed.
 */
using System;

[Serializable]
public class Answer : CustomNetwrokData, IComparable<Answer>
{
    public Answer(int responseTime, Option option, int index):base("")
    {
        ResponsTimeInMillis = responseTime;
        SelectedOption = option;
        Index = index;
    }

    public int Index { get; private set; }
    public int ResponsTimeInMillis { get; private set; }
    public Option SelectedOption { get; private set; }

    public override int CustomDataCode => (int)global::CustomDataCode.Answer;
    /// <summary>
    /// When the options tie, speed decides: with this at 2000 ms and other at 5000 ms the result is
    /// 3000, so the faster answer compares greater.
    /// </summary>
    public int CompareTo(Answer other)
    {
        int optionValue = SelectedOption.CompareTo(other.SelectedOption);
        if (optionValue != 0) 
            return optionValue;

        return other.ResponsTimeInMillis - ResponsTimeInMillis;
    }

    /// <summary>
    /// Points drop in 7500 ms steps: 7499 ms gives 6, 7500 gives 4, and 30000 or more gives 0.
    /// </summary>
    public int Score
    {
        get
        {
            if (ResponsTimeInMillis < 7500)
                return 6;
            
            if (ResponsTimeInMillis < 15000)
                return 4;
            
            if (ResponsTimeInMillis < 22500)
                return 2;
            
            if (ResponsTimeInMillis < 30000)
                return 1;

            return 0;
        }
    }
}
