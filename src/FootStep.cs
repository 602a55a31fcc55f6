/*
 * A serializable record pairing a surface tag with the right-foot and left-foot sound clips.
 */
using UnityEngine;

[System.Serializable]
public class FootStep
{
    public string tag;
    public AudioClip[] rightFootSoundEffects;
    public AudioClip[] leftFootSoundEffects;
}
