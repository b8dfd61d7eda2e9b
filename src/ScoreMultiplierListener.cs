/*
 * Shows the score multiplier, rounded to a whole number and followed by '#', each time the object
 * is enabled.
 */
using UnityEngine;

public class ScoreMultiplierListener : MonoBehaviour 
{
    public UIText label;
    private void OnEnable()
    {
        if( label != null )
        {
            int score = Mathf.RoundToInt( PersistentDataAccessors.ScoreMultiplier());
            label.text = score.ToString() + "#";
        }
    }
}
