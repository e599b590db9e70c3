/*
 * Plays sound effects and looping music and keeps one instance across scene loads in AM.i. Clips
 * load lazily from Resources on the first play request that the sound or music flag on X.i allows;
 * the toggles flip those flags and save them through X.i.SaveMinimal.
 */
using System;
using System.Collections;
using UnityEngine;

/* Audio manager: sounds and music, kept across scenes */
public class AM : MonoBehaviour {
    public static AM i;

    [Header("Sources")]
    public AudioSource soundSource;
    public AudioSource musicSource;

    AudioClip[] sounds;
    AudioClip menuMusic;
    AudioClip resultMusic;

    private void Awake() {
        if (i) {
            DestroyImmediate(gameObject);
            return;
        }
        i = this;
        DontDestroyOnLoad(gameObject);
    }

    public void InitAudio() {
        var values = (S[])Enum.GetValues(typeof(S));
        sounds = new AudioClip[values.Length];
        // Each sound loads by its enum name, so S.CLICK reads Sounds/CLICK.
        foreach (S s in values) sounds[(int)s] = Resources.Load<AudioClip>("Sounds/" + s);
        menuMusic = Resources.Load<AudioClip>("Music/menu");
        resultMusic = Resources.Load<AudioClip>("Music/result");
    }

    public void PlaySound(S sound, float volume = 1) {
        if (!X.i.sounds) return;
        if (sounds == null) InitAudio();
        soundSource.PlayOneShot(sounds[(int)sound], volume);
    }

    public void PlayButtonSound() {
        PlaySound(S.CLICK);
    }

    public void PlayMenuMusic(float fadeIn) {
        PlayMusic(false, fadeIn);
    }

    public void PlayResultMusic(float fadeIn) {
        PlayMusic(true, fadeIn);
    }

    void PlayMusic(bool result, float fadeIn) {
        if (!X.i.music) return;
        if (sounds == null) InitAudio();
        AudioClip clip = result ? resultMusic : menuMusic;
        // Asking again for the clip already playing does nothing: no restart and no new fade.
        if (musicSource.isPlaying && musicSource.clip == clip) return;
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
        StartCoroutine(FadeIn(fadeIn));
    }

    IEnumerator FadeIn(float duration) {
        // Volume rises with elapsed frame time: duration 2 gives 0.25 after 0.5 s; a duration of 0
        // or less skips the loop and sets 1 at once.
        for (float t = 0; t < duration; t += Time.deltaTime) {
            musicSource.volume = t / duration;
            yield return null;
        }
        musicSource.volume = 1f;
    }

    public void ToggleSound() {
        X.i.sounds = !X.i.sounds;
        X.i.SaveMinimal();
    }

    public void ToggleMusic() {
        X.i.music = !X.i.music;
        X.i.SaveMinimal();
        // Turning music back on doesn't restart it; the next PlayMenuMusic or PlayResultMusic call
        // does.
        if (!X.i.music) musicSource.Stop();
    }
}
