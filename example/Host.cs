// The host's part: what Unity's player and the (unwritten) scenes of the four levels do, and no more.
// Usage: dotnet run --project example -- DATA_FOLDER, then one command a line (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the part of Unity's player. The constructor loads level 0 and runs frames, then Main reads
/// one command per line from standard input, hands each to Do and prints State after it. Do changes
/// the scene through a button, the URL field, a key press, the head's yaw or a script method, then
/// Run steps frames until nothing is pending. Each Frame calls Start once per behaviour and Update
/// on all of them, steps the coroutines, and builds any requested level last, so a level change
/// lands between frames. Build clears the shared static roots, the coroutines and the started set
/// before it creates the new level's objects.
/// </summary>
public class Host
{
    /// <summary>
    /// The order matters: Build uses the index both for loadedLevelName and for its level tests,
    /// which decide which objects exist.
    /// </summary>
    static readonly string[] levels = { "GUI-Interact", "CinemaScene", "DomeViewer", "DomeImageViewer" };
    readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    public Host(string dataFolder)
    {
        Application.persistentDataPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dataFolder));
        Application.isQuitting = false;
        Application.LoadLevel(0);
        Run();
    }

    static void Main(string[] args)
    {
        Host host = new Host(args[0]);
        Console.Write(host.State());
        string line;
        while ((line = Console.ReadLine()) != null && host.Do(line)) Console.Write(host.State());
    }

    // Carries out one command, runs the frames that follow it; false once the program quits.
    public bool Do(string command)
    {
        // Splits at the first space only, so "type some/path" gives the word type and the argument
        // "some/path".
        string[] words = command.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        // Any other word is read as Type.Method, and the first active behaviour with that type
        // name gets the method called. A word with no dot makes the index throw, which is logged
        // like any other failure here.
        Safely(() =>
        {
            // Finds the first active button whose own or descendant Text equals the argument. If
            // none matches, First throws and Safely logs it.
            if (words[0] == "click") Object.FindObjectsOfType<Button>().First(b => b.gameObject.GetComponentInChildren<Text>().text == argument).onClick.Invoke();
            else if (words[0] == "type") GameObject.Find("URL path").GetComponent<InputField>().text = argument;
            else if (words[0] == "key") Input.anyKeyDown = true;
            else if (words[0] == "look") GameObject.Find("Head").transform.Rotate(0f, float.Parse(argument), 0f);
            else Call(Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == words[0].Split('.')[0]), words[0].Split('.')[1]);
        });
        Run();
        return !Application.isQuitting;
    }

    // Frames until no level change or coroutine is pending (at most 1000).
    void Run()
    {
        for (int frame = 0; frame < 1000 && (Application.levelToLoad >= 0 || MonoBehaviour.coroutines.Count > 0); frame++)
        {
            // This is read before Frame, because Frame clears levelToLoad when it builds. A frame
            // that builds a level skips the sleep; any other frame waits 10 ms so a pending
            // download can move on.
            bool loading = Application.levelToLoad >= 0;
            Frame();
            if (!loading) Thread.Sleep(10);
        }
        // One more frame always runs, so Update has run at least once before the next State, even
        // when nothing was pending.
        Frame();
    }

    void Frame()
    {
        MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
        // Add returns true only for a behaviour not yet in the set. So each behaviour gets Start
        // once, in the first frame it is found active, and before any Update in that frame.
        foreach (MonoBehaviour behaviour in behaviours.Where(started.Add)) Call(behaviour, "Start");
        foreach (MonoBehaviour behaviour in behaviours) Call(behaviour, "Update");
        foreach (IEnumerator coroutine in MonoBehaviour.coroutines.ToArray())
        {
            bool going = false;
            // A coroutine waiting on an unfinished WWW is kept without being stepped. Otherwise
            // MoveNext advances it, and a false result or an exception drops it.
            Safely(() => going = coroutine.Current is WWW www && !www.isDone || coroutine.MoveNext());
            if (!going) MonoBehaviour.coroutines.Remove(coroutine);
        }
        // Cleared after the Update calls, so a key command is seen for exactly one frame.
        Input.anyKeyDown = false;
        if (Application.levelToLoad >= 0) Build(Application.levelToLoad);
    }

    static void Call(MonoBehaviour behaviour, string method)
    {
        // Looks up public and private instance methods; a type without the method is skipped
        // silently.
        MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (info != null) Safely(() => info.Invoke(behaviour, null));
    }

    // As in Unity, an exception in a script is logged and the program goes on.
    static void Safely(Action action)
    {
        try { action(); }
        catch (Exception e) { Debug.Log(e.GetBaseException()); }
    }

    void Build(int level)
    {
        // Every lookup starts from these roots, so clearing them drops the whole previous level.
        GameObject.sceneRoots.Clear();
        MonoBehaviour.coroutines.Clear();
        started.Clear();
        Application.levelToLoad = -1;
        Application.loadedLevelName = levels[level];
        new GameObject("Head").transform.SetParent(new GameObject("CardboardMain").transform);
        Transform panel = new GameObject("ControlPanel").transform;
        new GameObject("GazePointer");
        GameObject scripts = new GameObject("Scripts");
        scripts.AddComponent<GeneralScript>();
        MovieControl movies = scripts.AddComponent<MovieControl>();
        // Levels 0 to 2 get a VideoManager with a player; level 3 gets an ImageSphere instead.
        if (level < 3)
        {
            GameObject video = new GameObject("VideoManager");
            video.AddComponent<Renderer>();
            movies.scrMedia = video.AddComponent<MediaPlayerCtrl>();
        }
        if (level == 0)
        {
            movies.FileBox = Part("FileBox", panel).transform;
            Part("URL path", panel).AddComponent<InputField>();
            Part("ResponseMessage", panel).AddComponent<Text>();
            Part("ProgressSlider", panel).AddComponent<Slider>();
        }
        if (level == 1) movies.MovieList = Part("MovieList", panel).transform;
        if (level == 2) movies.RoundMovieList = Part("RoundMovieList", panel).transform;
        if (level == 3)
        {
            movies.RoundImageList = Part("RoundImageList", panel).transform;
            new GameObject("ImageSphere").AddComponent<Renderer>();
            scripts.AddComponent<ImageControl>().FileBox = Part("FileBox", panel).transform;
        }
    }

    static GameObject Part(string name, Transform panel)
    {
        GameObject part = new GameObject(name);
        part.transform.SetParent(panel);
        return part;
    }

    public string State()
    {
        StringBuilder state = new StringBuilder();
        // Adds a line only when the named object is active, so State lists just what the current
        // level shows.
        void Line(string name, Func<GameObject, string> value)
        {
            GameObject found = GameObject.Find(name);
            if (found != null) state.Append(name + ": " + value(found) + "\n");
        }
        state.Append("level: " + Application.loadedLevelName + "\n");
        state.Append("panel: " + (GameObject.Find("ControlPanel") == null ? "hidden" : "shown") + ", pointer: " + (GameObject.Find("GazePointer") == null ? "hidden" : "shown") + "\n");
        foreach (string list in new[] { "FileBox", "MovieList", "RoundMovieList", "RoundImageList" })
            Line(list, o => string.Join(" | ", o.transform.Cast<Transform>().Select(t => t.gameObject.GetComponentInChildren<Text>().text)));
        Line("VideoManager", o => o.GetComponent<MediaPlayerCtrl>().state + " " + o.GetComponent<MediaPlayerCtrl>().path + ", texture " + Size(o));
        Line("ImageSphere", o => "texture " + Size(o));
        Line("ResponseMessage", o => o.GetComponent<Text>().text);
        Line("ProgressSlider", o => o.GetComponent<Slider>().value + "/" + o.GetComponent<Slider>().maxValue);
        Line("CardboardMain", o => "yaw " + o.transform.rotation.eulerAngles.y);
        Line("Head", o => "yaw " + o.transform.rotation.eulerAngles.y);
        return state.ToString();
    }

    static string Size(GameObject sphere)
    {
        Texture texture = sphere.GetComponent<Renderer>().material.mainTexture;
        return texture == null ? "none" : texture.width + "x" + texture.height;
    }
}
