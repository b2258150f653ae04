/*
 * Holds audio volumes, resolution, vsync and fullscreen settings and persists them as JSON in a
 * file under Application.persistentDataPath. OnEnable sets defaults first and then overlays
 * whatever Load reads, so a missing or unreadable file leaves the defaults in place. Every setter
 * saves the whole record at once, and ClearData writes the defaults back to disk.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Public fields of a Serializable class, as JsonUtility requires. A field missing from the file
/// comes back as 0 or false rather than the SettingsManager default.
/// </summary>
[System.Serializable]
class SettingsData
{
    public float sfxVolume;
    public float musicVolume;
    public int resolutionWidth;
    public int resolutionHeight;
    public bool useVsync;
    public bool fullscreen;
}

public class SettingsManager : Singleton<SettingsManager>
{
    public const float DefaultSfx = -21.0f;
    public const float DefaultMusic = -21.0f;
    public const int DefaultResolutionWidth = 1920;
    public const int DefaultResolutionHeight = 1080;
    public const bool DefaultVSync = true;
    public const bool DefaultFullscreen = true;

    private float sfxVolume;
    private float musicVolume;
    private bool fullscreen = DefaultFullscreen;
    private int resolutionWidth;
    private int resolutionHeight;
    private bool useVsync;
    public bool settingsLoaded;

    private string dataPath = string.Empty;
    private string user = string.Empty;

    /// <summary>
    /// The path is built only while dataPath is still empty, and it places the user string between
    /// "settings" and ".dat".
    /// </summary>
    private void OnEnable()
    {
        if (dataPath == string.Empty)
        {
            dataPath = Application.persistentDataPath + "/settings" + this.user + ".dat";
        }
        RestoreDefaults();
        Load();
    }

    private void RestoreDefaults()
    {
        sfxVolume = DefaultSfx;
        musicVolume = DefaultMusic;
        fullscreen = DefaultFullscreen;

        resolutionWidth = DefaultResolutionWidth;
        resolutionHeight = DefaultResolutionHeight;
        useVsync = DefaultVSync;
    }

    /// <summary>
    /// Overwrites the file with the full record each time. Write errors propagate to the caller.
    /// </summary>
    public void Save()
    {
        SettingsData data = new SettingsData();
        data.sfxVolume = sfxVolume;
        data.musicVolume = musicVolume;
        data.resolutionWidth = resolutionWidth;
        data.resolutionHeight = resolutionHeight;
        data.useVsync = useVsync;
        data.fullscreen = fullscreen;
        File.WriteAllText(dataPath, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// JsonUtility reports malformed JSON as ArgumentException. That case and a null result both
    /// return before any field is touched, keeping the current values. Other errors, such as failed
    /// reads, propagate.
    /// </summary>
    public void Load()
    {
        if (File.Exists(dataPath))
        {
            SettingsData data = null;
            try
            {
                data = JsonUtility.FromJson<SettingsData>(File.ReadAllText(dataPath));
            }
            catch (System.ArgumentException)
            {
                data = null;
            }

            if (data == null)
            {
                return;
            }

            sfxVolume = data.sfxVolume;
            musicVolume = data.musicVolume;
            fullscreen = data.fullscreen;
            resolutionWidth = data.resolutionWidth;
            resolutionHeight = data.resolutionHeight;
            useVsync = data.useVsync;
        }
    }

    public void ClearData()
    {
        RestoreDefaults();
        Save();
    }

    public float SFXVolume
    {
        get { return sfxVolume; }
        set
        {
            sfxVolume = value;
            Save();
        }
    }

    public float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = value;
            Save();
        }
    }

    public bool Fullscreen
    {
        get { return fullscreen; }
        set
        {
            fullscreen = value;
            Save();
        }
    }

    /// <summary>
    /// Read-only; change width and height together through SetResolution.
    /// </summary>
    public int ResolutionWidth
    {
        get { return resolutionWidth; }
    }

    public int ResolutionHeight
    {
        get { return resolutionHeight; }
    }

    /// <summary>
    /// Both values change together, and the file is written once for the pair.
    /// </summary>
    public void SetResolution(int width, int height)
    {
        resolutionWidth = width;
        resolutionHeight = height;
        Save();
    }

    public bool UseVSync
    {
        get { return useVsync; }
        set
        {
            useVsync = value;
            Save();
        }
    }
}
