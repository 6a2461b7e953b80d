/*
 * Drives four audio sources and a music playlist. Awake loads saved volumes from the shared
 * PlayerSettings object into sources and sliders, builds the track list from scene tracks, owned
 * DLC tracks and modded tracks, and starts a random track. Start adds one playlist button per
 * track, and Update moves to the next track when one ends and scales unit volume by camera zoom.
 * Slider callbacks write volumes back into PlayerSettings, which is saved to disk on quit.
 * musicIndex and hasBeenPaused are shared by Update, the playlist buttons and focus handling.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so it refers to the most recently woken SoundManager.
    /// </summary>
    public static SoundManager instance;

    /// <summary>
    /// Maps the camera's orthographic size to a unit-volume multiplier. If it evaluates to 0.5 at
    /// the current zoom and UnitVolume is 0.8, unit_Source plays at 0.4.
    /// </summary>
    [SerializeField] AnimationCurve _soundVolumeByDistance;

    public AudioSource unit_Source;
    public AudioSource weather_Source;
    public AudioSource music_Source;
    public AudioSource UI_Source;
    public Slider unitVolume_Slider;
    public Slider weatherVolume_Slider;
    public Slider musicVolume_Slider;
    public Slider UIVolume_slider;
    public List<AudioClip> listOfAllMusics;

    public GameObject playlist;
    public GameObject musicSlotPrefab;
    public Transform container;

    /// <summary>
    /// Starts at 0 even though Awake picks a random track, so the first advance always plays index
    /// 1.
    /// </summary>
    int musicIndex;
    bool hasBeenPaused;
    bool isGameScene;

    void Awake()
    {
        instance = this;
        UI_Source.volume = PlayerSettings.GetInstance().UIVolume;
        music_Source.volume = PlayerSettings.GetInstance().MusicVolume;
        // Build index 1 counts as the game scene, and only there does Update apply the zoom-based
        // unit volume.
        isGameScene = SceneManager.GetActiveScene().buildIndex == 1;

        // In the editor, or in scene 0, Awake stops here. The unit and weather sources, the
        // sliders and the track list are left as set in the inspector, and Awake starts no music.
        if (MainMenu.isEditor || SceneManager.GetActiveScene().buildIndex == 0) return;
        unit_Source.volume = PlayerSettings.GetInstance().UnitVolume;
        weather_Source.volume = PlayerSettings.GetInstance().WeatherVolume;
        unitVolume_Slider.value = PlayerSettings.GetInstance().UnitVolume;
        weatherVolume_Slider.value = PlayerSettings.GetInstance().WeatherVolume;
        musicVolume_Slider.value = PlayerSettings.GetInstance().MusicVolume;
        UIVolume_slider.value = PlayerSettings.GetInstance().UIVolume;

        if (SteamManager.OwnsDLC(new AppId_t(1484260)))
        {
            listOfAllMusics.Add(Resources.Load<AudioClip>("DLC/Musics/Tobruk"));
            listOfAllMusics.Add(Resources.Load<AudioClip>("DLC/Musics/Rhine March"));
            listOfAllMusics.Add(Resources.Load<AudioClip>("DLC/Musics/Kursk"));
            listOfAllMusics.Add(Resources.Load<AudioClip>("DLC/Musics/Operation Typhoon"));
            listOfAllMusics.Add(Resources.Load<AudioClip>("DLC/Musics/Peenemunde"));
            SteamManager.UnlockAchievement("Supporter");
        }
        // This runs after the DLC tracks are added, so it removes them too, while the modded
        // tracks added next are kept.
        if (PlayerSettings.GetInstance().DisableVanillaSoundtracks) listOfAllMusics.Clear();
        foreach (AudioClip m in MainMenu.moddedMusics)
            listOfAllMusics.Add(m);
        // With an empty list nothing plays. Update, PlayNextMusic and PlayPreviousMusic also check
        // for an empty list.
        if (listOfAllMusics.Count > 0)
        {
            int r = Random.Range(0, listOfAllMusics.Count);
            music_Source.clip = listOfAllMusics[r];
            music_Source.Play();
        }
    }
    /// <summary>
    /// Each slot is named after its track, and RefreshPlayingIcon compares that name with the
    /// parent name of each marker image.
    /// </summary>
    private void Start()
    {
        foreach (AudioClip music in listOfAllMusics)
        {
            GameObject slot = Instantiate(musicSlotPrefab, container);
            slot.name = music.name;
            slot.GetComponentInChildren<TextMeshProUGUI>().text = music.name;
            slot.GetComponentInChildren<Button>().onClick.AddListener(() => PlayMusicByName(music.name));
        }
    }
    void Update()
    {
        // hasBeenPaused separates a finished track from a paused one. Only a finished track
        // advances the playlist, and only a playlist with tracks.
        if (!music_Source.isPlaying && !hasBeenPaused && listOfAllMusics.Count > 0) PlayNextMusic();

        // This runs every frame, so it overrides the value ChangeUnitVolume sets and needs
        // CameraGO.instance to exist in the game scene.
        if (isGameScene) unit_Source.volume = PlayerSettings.GetInstance().UnitVolume * _soundVolumeByDistance.Evaluate(CameraGO.instance.cam.orthographicSize);
    }

    /// <summary>
    /// If music is playing, the first PlayPause pauses it and the second starts the chosen clip. If
    /// no name matches, the clip and musicIndex stay unchanged.
    /// </summary>
    public void PlayMusicByName(string p_musicName)
    {
        UI_Source.Play();
        PlayPause();
        for (int i = 0; i < listOfAllMusics.Count; i++)
        {
            if (listOfAllMusics[i].name == p_musicName)
            {
                music_Source.clip = listOfAllMusics[i];
                musicIndex = i;
                break;
            }
        }
        PlayPause();

    }
    public void ManagePlaylistPanel() { playlist.SetActive(!playlist.activeSelf); RefreshPlayingIcon(); }
    /// <summary>
    /// hasBeenPaused marks a stop made here, so Update does not treat the stopped source as a
    /// finished track.
    /// </summary>
    public void PlayPause()
    {
        UI_Source.Play();
        if (music_Source.isPlaying)
        {
            hasBeenPaused = true;
            music_Source.Pause();
        }
        else
        {
            music_Source.Play();
            hasBeenPaused = false;
        }
        RefreshPlayingIcon();
    }
    public void PlayNextMusic()
    {
        UI_Source.Play();
        if (listOfAllMusics.Count == 0) return;
        musicIndex++;
        // Wraps past the end: with 5 tracks, index 4 goes to 0.
        if (musicIndex >= listOfAllMusics.Count) musicIndex = 0;
        music_Source.clip = listOfAllMusics[musicIndex];
        music_Source.Play();
        RefreshPlayingIcon();
    }
    public void PlayPreviousMusic()
    {
        UI_Source.Play();
        if (listOfAllMusics.Count == 0) return;
        musicIndex--;

        // Wraps below zero: with 5 tracks, index 0 goes to 4.
        if (musicIndex < 0) musicIndex = listOfAllMusics.Count - 1;
        music_Source.clip = listOfAllMusics[musicIndex];
        music_Source.Play();
        RefreshPlayingIcon();
    }

    /// <summary>
    /// Each slider callback writes its value to PlayerSettings and to its source. Only
    /// SavingSoundSettings writes the settings to disk.
    /// </summary>
    public void ChangeUnitVolume()
    {
        PlayerSettings.GetInstance().UnitVolume = unitVolume_Slider.value;
        unit_Source.volume = unitVolume_Slider.value;
    }
    public void ChangeWeatherVolume()
    {
        PlayerSettings.GetInstance().WeatherVolume = weatherVolume_Slider.value;
        weather_Source.volume = weatherVolume_Slider.value;
    }
    public void ChangeMusicVolume()
    {
        PlayerSettings.GetInstance().MusicVolume = musicVolume_Slider.value;
        music_Source.volume = musicVolume_Slider.value;
    }
    public void ChangeUIVolume_Slider()
    {
        PlayerSettings.GetInstance().UIVolume = UIVolume_slider.value;
        UI_Source.volume = UIVolume_slider.value;
    }
    public void PlayDelayedUnitSound(float p_delay, string p_soundName) => StartCoroutine(CR_PlayDelayedUnitSound(p_delay, p_soundName));
    /// <summary>
    /// WaitForSeconds uses scaled time. PlayOneShot layers the sound over others without replacing
    /// unit_Source's clip.
    /// </summary>
    IEnumerator CR_PlayDelayedUnitSound(float p_delay, string p_soundName)
    {
        yield return new WaitForSeconds(p_delay);
        unit_Source.PlayOneShot(StaticClass.GetAttackSound(p_soundName));
    }
    public void SavingSoundSettings()
    {
        // FileMode.Create replaces any existing file. BinaryFormatter writes the whole
        // PlayerSettings object, not only the volumes.
        System.IO.FileStream filePlayerSettings = System.IO.File.Open(Application.persistentDataPath
                    + "/playerSettings.sav", System.IO.FileMode.Create);
        new BinaryFormatter().Serialize(filePlayerSettings, PlayerSettings.GetInstance());
        filePlayerSettings.Close();
    }
    private void RefreshPlayingIcon()
    {
        string musicName = null;
        if (music_Source.clip != null) musicName = music_Source.clip.name;
        // The true argument includes inactive children, so hidden markers can be shown again. A
        // marker stays visible only when its parent's name equals the clip name, and a null clip
        // hides every marker.
        Image[] l = container.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < l.Length; i++)
            if (l[i].name == "Currently played image")
                l[i].gameObject.SetActive(l[i].transform.parent.name == musicName);
    }
    void OnApplicationFocus(bool focus)
    {
        // Focus only matters in the game scene. Losing focus sets hasBeenPaused so Update does not
        // skip the track. Regaining focus resumes music and weather and clears the flag, even
        // after a pause made with PlayPause.
        if (SceneManager.GetActiveScene().buildIndex != 1) return;

        if (focus)
        {
            music_Source.UnPause();
            weather_Source.UnPause();
            hasBeenPaused = false;
            return;
        }
        hasBeenPaused = true;
        music_Source.Pause();
        weather_Source.Pause();
    }
    private void OnApplicationQuit()
    {
        SavingSoundSettings();
    }
}
