/*
 * Shows a localized loading hint and swaps the loading background texture for the current
 * challenge set. Hints rotate through shuffled index lists held in static fields, so their order
 * survives across Advisor instances and scene loads. Once the tutorial is passed the regular hints
 * are used, the restart-mission tutorial state shows the fixed first-mission hint, and any other
 * tutorial state rotates the tutorial hints through their own list. SceneLoader calls ChangeHint
 * and runs LoadTexture while its loading panel is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityHelpers;
using System.Collections;
using AssetBundles;
  
public class Advisor : MonoBehaviour 
{
    private static List<int> hintsToShowIndices;
    private static List<int> advisorsToShowIndices;
    public string firstMissionHint;
    public string[] hintsList;
    public string[] tutorialHintsList;

    public UILabel textField;
    public UITexture background;
    public static Advisor Instance;
    private string loadedTexture = "HarbourLoading";

    private void Awake()
    {
        Instance = this;
    }

    public void ChangeHint()
    {
        DisplayHint();
    }

    // Use this for initialization
    void Start()
    {
        DisplayHint();
    }

    public IEnumerator LoadTexture()
    {
        // Skips the load when no set is active or its texture is already shown; loadedTexture
        // holds the name of the last texture applied.
        if (ChallengeBalance.instance.currentSet != null && loadedTexture != ChallengeBalance.instance.currentSet.loadingScreenTexture)
        {
            ChallengeMissionSet currentSet = ChallengeBalance.instance.currentSet;
            AssetBundleLoadAssetOperation loadAssetOp =
                AssetBundleManager.LoadAssetAsync(currentSet.loadingScreenBundleName, currentSet.loadingScreenTexture, typeof(Texture2D));
            while (!loadAssetOp.IsDone())
            {
                yield return null;
            }
            loadedTexture = currentSet.loadingScreenTexture;
            background.mainTexture = loadAssetOp.GetAsset<Texture2D>();
        }
    }

    void DisplayHint()
    {
        if(TutorialManager.TutorialPassed())
        {
            if(hintsToShowIndices == null)
            {
                // hintsList must hold at least one entry, because index 0 of the list is read
                // right after.
                hintsToShowIndices = GetShuffledIndices(hintsList.Length);
            }

            int curHintIndex = hintsToShowIndices[0];
            textField.text = Localization.Get(hintsList[curHintIndex]);

            // Moving the shown index from front to back rotates the queue, so with indices [2,0,1]
            // the hints show as 2, 0, 1, 2, ... and every hint appears once before any repeats.
            hintsToShowIndices.RemoveAt(0);
            hintsToShowIndices.Insert(hintsToShowIndices.Count, curHintIndex);
        }
        else if(TutorialManager.GetCurrentState() == TutorialState.RESTART_MISSION)
        {
            textField.text = Localization.Get(firstMissionHint);
        }
        else
        {
            if(advisorsToShowIndices == null)
            {
                advisorsToShowIndices = GetShuffledIndices(tutorialHintsList.Length);
            }

            int curHintIndex = advisorsToShowIndices[0];
            textField.text = Localization.Get(tutorialHintsList[curHintIndex]);

            advisorsToShowIndices.RemoveAt(0);
            advisorsToShowIndices.Insert(advisorsToShowIndices.Count, curHintIndex);
        }
    }

    /// <summary>
    /// Builds the indices 0..count-1, then swaps each position with a random position anywhere in
    /// the list; for count 0 it returns an empty list.
    /// </summary>
    private List<int> GetShuffledIndices(int count)
    {
        List<int> res = new List<int>();

        for(int i = 0; i < count; i++)
        {
            res.Add(i);
        }

        for(int i = 0; i < count; i++)
        {
            int id0 = res[i];
            int id1 = Random.Range(0, count);
            {
                res[i]      = res[id1];
                res[id1]    = id0;
            }
        }

        return res;
    }
}
