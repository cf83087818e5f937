using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job driven through the example's scenes, as a user types the commands.
public class JobTests : IDisposable
{
    const string Png4x2 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR42mP4z8AARwzIHABvqgf5aN2vpwAAAABJRU5ErkJggg==";
    const string Jpeg3x5 = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAAFAAMBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAABP/EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AG//Z";
    readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public JobTests() { Directory.CreateDirectory(data); }

    public void Dispose() { Directory.Delete(data, true); }

    void Write(string path, string base64 = "")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(data + path));
        File.WriteAllBytes(data + path, Convert.FromBase64String(base64));
    }

    static string Line(Host host, string name)
    {
        return host.State().Split('\n').First(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
    }

    static string[] List(Host host, string name)
    {
        return Line(host, name).Split(" | ").OrderBy(e => e, StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void StreamPlaysTheTypedUrlInPlaceInTheCinemaOrInTheDome()
    {
        Host host = new Host(data);
        host.Do("MovieControl.StreamPlay");
        Assert.StartsWith("unloaded", Line(host, "VideoManager"));
        host.Do("type http://media.test/live.mp4");
        host.Do("MovieControl.StreamPlay");
        Assert.StartsWith("playing http://media.test/live.mp4,", Line(host, "VideoManager"));
        host.Do("MovieControl.StreamVideo");
        Assert.Equal("CinemaScene", Line(host, "level"));
        Assert.StartsWith("playing http://media.test/live.mp4,", Line(host, "VideoManager"));
        host.Do("MovieControl.LeaveVR");
        host.Do("type /movies/dome.mp4");
        host.Do("MovieControl.Stream360Video");
        Assert.Equal("DomeViewer", Line(host, "level"));
        Assert.StartsWith("playing file:///movies/dome.mp4,", Line(host, "VideoManager"));
        host.Do("MovieControl.LeaveVR");
        host.Do("MovieControl.StreamVideo");
        Assert.StartsWith("unloaded", Line(host, "VideoManager"));
    }

    [Fact]
    public void PlayerControlsPausePlayStopAndUnload()
    {
        Host host = new Host(data);
        host.Do("type http://media.test/live.mp4");
        host.Do("MovieControl.StreamPlay");
        host.Do("MovieControl.Pause");
        Assert.StartsWith("paused", Line(host, "VideoManager"));
        host.Do("MovieControl.Stop");
        Assert.StartsWith("stopped", Line(host, "VideoManager"));
        host.Do("MovieControl.Play");
        Assert.StartsWith("playing", Line(host, "VideoManager"));
        Assert.Contains("panel: hidden", host.State());
        host.Do("MovieControl.Unload");
        Assert.StartsWith("unloaded", Line(host, "VideoManager"));
    }

    [Fact]
    public void ButtonsChangeScenesAndQuitEndsTheProgram()
    {
        Host host = new Host(data);
        foreach (string step in new[] { "MovieControl.GotoCinema CinemaScene", "MovieControl.Goto360 DomeViewer", "MovieControl.Goto360Images DomeImageViewer",
            "ImageControl.GotoCinema CinemaScene", "MovieControl.Goto360Images DomeImageViewer", "ImageControl.Goto360 DomeViewer",
            "MovieControl.Goto360Images DomeImageViewer", "ImageControl.Goto360Images DomeImageViewer", "ImageControl.LeaveVR GUI-Interact",
            "MovieControl.Goto360 DomeViewer", "MovieControl.LeaveVR GUI-Interact" })
        {
            Assert.True(host.Do(step.Split(' ')[0]));
            Assert.Equal(step.Split(' ')[1], Line(host, "level"));
        }
        Assert.False(host.Do("MovieControl.Quit"));
    }

    [Fact]
    public void KeyWhileThePanelIsHiddenRecentresAndShowsItAndResetDisplayRecentres()
    {
        Host host = new Host(data);
        host.Do("look 30");
        host.Do("key");
        Assert.Equal("yaw 0", Line(host, "CardboardMain"));
        host.Do("MovieControl.HideControlPanel");
        Assert.Contains("panel: hidden, pointer: hidden", host.State());
        host.Do("key");
        Assert.Contains("panel: shown, pointer: shown", host.State());
        Assert.Equal("yaw 330", Line(host, "CardboardMain"));
        Assert.Equal("yaw 0", Line(host, "Head"));
        host.Do("look 40");
        host.Do("MovieControl.ResetDisplay");
        Assert.Equal("yaw 290", Line(host, "CardboardMain"));
        Assert.Equal("yaw 0", Line(host, "Head"));
    }

    [Fact]
    public void PathHelpersGoUpAFolderAndTakeTheFileName()
    {
        MovieControl movies = new MovieControl();
        Assert.Equal("/a", movies.PreviousFolderPath("/a/b"));
        Assert.Equal("/", movies.PreviousFolderPath("/a"));
        Assert.Equal("/", movies.PreviousFolderPath("/"));
        Assert.Equal("/c.png", new GeneralScript().GetFilenameFromFullPath("/a/b/c.png"));
    }
}
