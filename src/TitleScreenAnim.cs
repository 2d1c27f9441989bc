/*
 * Holds two methods that act on TitleScreen. One stops the intro music and starts the looping and
 * one-shot music; the other allows the second start press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenAnim : MonoBehaviour
{
    public TitleScreen titleScreen;

    void PlayMusicLoop()
    {
        titleScreen.music.Play();
        titleScreen.musicOneShot.Play();
        titleScreen.musicIntro.Stop();
    }

    void EnableStartAction()
    {
        titleScreen.secondStartAllowed = true;
    }
}
