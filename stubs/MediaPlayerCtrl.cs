// Stand-in for the MediaPlayerCtrl movie-texture player plugin (a renderer, not rebuilt): plays nothing,
// keeps the loaded path and a state that the host prints.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public string path;
    public string state = "unloaded";

    public void Load(string strFileName)
    {
        path = strFileName;
        state = string.IsNullOrEmpty(path) ? "unloaded" : "loaded";
    }

    public void Play() { Set("playing"); }

    public void Pause() { Set("paused"); }

    public void Stop() { Set("stopped"); }

    public void UnLoad()
    {
        path = null;
        state = "unloaded";
    }

    void Set(string newState)
    {
        if (!string.IsNullOrEmpty(path)) state = newState;
    }
}
