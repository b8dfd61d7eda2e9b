/*
 * Holds labels for an enemy entry and plays its sound on request.
 */
using UnityEngine;

public class EnemyDecoration : MonoBehaviour
{
    public UILabel header;
    public UILabel description;
    public AudioSource audioSource;

    public void PlaySound()
    {
        audioSource.Play();
    }
}
