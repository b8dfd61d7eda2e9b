/*
 * Sets a row of UpgradeStepUI pips from a 1-based level: pips below the level show as upgraded,
 * the pip at the level can show an in-progress or pending state, and the pips after it are turned
 * off.
 */
using UnityEngine;
using System.Collections.Generic;
#pragma warning disable 0108 // hides inherited member keyword

public class UpgradeStepsController : MonoBehaviour
{
    public List<UpgradeStepUI> steps = new List<UpgradeStepUI>();
    
    public void SetUpgradeLevel(int level, bool upgrading, bool kevlar = false, bool animate = false)
    {
        // With level 3 and upgrading set, pips 0 and 1 are upgraded, and pip 1 (index level - 2)
        // plays the impact animation when animate is set. Pip 2 pulses and the rest are off.
        for (int i = 0; i < steps.Count; i++)
        {
            if(i + 1 < level)
            {                
                if (i == level-2 && animate)
                    steps[i].SetAsUpgraded(true);
                else
                    steps[i].SetAsUpgraded();
            }
            else if(i + 1 == level && upgrading)
            {
                steps[i].SetAsUpgrading();
            }
            else
            {
                steps[i].SetAsNotUpgraded();
            }
        }

        // kevlar hides the last two pips, so the list must hold at least two.
        if(kevlar)
        {
            steps[steps.Count-1].gameObject.SetActive(false);
            steps[steps.Count-2].gameObject.SetActive(false);
        }
        else
        {
            steps[steps.Count-1].gameObject.SetActive(true);
            steps[steps.Count - 2].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same split without the animate flag, except that the pip at the level shows as pending
    /// instead of off when not upgrading; that pending pip animates when it is later set to
    /// upgraded.
    /// </summary>
    public void SetUpgradingNowToLevel(int level, bool upgrading)
    {
        for (int i = 0; i < steps.Count; i++)
        {
            if (i + 1 < level)
            {
                steps[i].SetAsUpgraded();
            }
            else if (i + 1 == level)
            {
                if(upgrading)
                    steps[i].SetAsUpgrading();
                else
                    steps[i].SetAsToUpgradeNow();
            }
            else
            {
                steps[i].SetAsNotUpgraded();
            }
        }

        
    }
}
