using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each use of the viewer driven through the example's scenes, as a user types the commands.
public class ViewerTests : IDisposable
{
    const string Png4x2 = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR42mP4z8AARwzIHABvqgf5aN2vpwAAAABJRU5ErkJggg==";
    const string Jpeg3x5 = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAAFAAMBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAABP/EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AG//Z";
    /// <summary>
    /// A fresh folder for each test, as xUnit makes a new instance per test and calls Dispose after
    /// it. Tests run one at a time because Host and UnityEngine keep static state.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public ViewerTests() { Directory.CreateDirectory(data); }

    public void Dispose() { Directory.Delete(data, true); }

    /// <summary>
    /// path begins with "/"; with no base64 the file is empty.
    /// </summary>
    void Write(string path, string base64 = "")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(data + path));
        File.WriteAllBytes(data + path, Convert.FromBase64String(base64));
    }

    static string Line(Host host, string name)
    {
        // The text after "NAME: "; throws when State has no such line, that is when the object is
        // absent or inactive.
        return host.State().Split('\n').First(l => l.StartsWith(name + ": ")).Substring(name.Length + 2);
    }

    static string[] List(Host host, string name)
    {
        // Ordinal order puts '-' before '/' before digits before letters: "----->clip.mp4", "/",
        // "360images", "videos".
        return Line(host, name).Split(" | ").OrderBy(e => e, StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void BrowserListsFoldersAndMediaAndReplacesThemOnAClick()
    {
        Write("/.hidden/a.mp4"); Write("/notes.txt"); Write("/clip.mp4"); Write("/pic.png"); Write("/videos/movie.avi");
        Host host = new Host(data);
        // The .hidden folder and notes.txt are left out; the sample folders the test never wrote
        // are expected too.
        Assert.Equal(new[] { "----->clip.mp4", "----->pic.png", "/", "360images", "360videos", "videos", "vrexperiences" }, List(host, "FileBox"));
        host.Do("click videos");
        Assert.Equal(new[] { "----->movie.avi", "/" }, List(host, "FileBox"));
        host.Do("click /");
        Assert.Equal(7, List(host, "FileBox").Length);
    }

    [Fact]
    public void MovieClickedInTheBrowserPlaysAndHidesThePanel()
    {
        Write("/clip.mp4");
        Host host = new Host(data);
        host.Do("click ----->clip.mp4");
        Assert.Equal("playing file://" + data + "/clip.mp4, texture none", Line(host, "VideoManager"));
        Assert.Contains("panel: hidden, pointer: hidden", host.State());
    }

    [Fact]
    public void PictureClickedInTheBrowserPausesThePlayerAndShowsOnTheVideoSphere()
    {
        Write("/clip.mp4"); Write("/pic.png", Png4x2);
        Host host = new Host(data);
        host.Do("click ----->clip.mp4");
        host.Do("key");
        host.Do("click ----->pic.png");
        Assert.Equal("paused file://" + data + "/clip.mp4, texture 4x2", Line(host, "VideoManager"));
        Assert.Contains("panel: hidden", host.State());
    }

    [Theory]
    [InlineData("GotoCinema", "videos", "MovieList")]
    [InlineData("Goto360", "360videos", "RoundMovieList")]
    public void MovieListShowsAtMostSixMoviesAndPlaysAClickedOne(string button, string folder, string list)
    {
        foreach (string name in new[] { "a.mp4", "b.mov", "c.avi", "d.mp4", "e.mp4", "f.mp4", "g.mp4", "h.txt" }) Write("/" + folder + "/" + name);
        Host host = new Host(data);
        host.Do("MovieControl." + button);
        string[] movies = List(host, list);
        Assert.Equal(6, movies.Length);
        Assert.DoesNotContain("h.txt", movies);
        host.Do("click " + movies[0]);
        Assert.Equal("playing file://" + data + "/" + folder + "/" + movies[0] + ", texture none", Line(host, "VideoManager"));
    }

    [Fact]
    public void PictureListShowsAtMostSevenPngsAndPutsAClickedOneOnTheImageSphere()
    {
        for (int i = 0; i < 8; i++) Write("/360images/" + i + ".png", Png4x2);
        Write("/360images/photo.jpg", Jpeg3x5);
        Host host = new Host(data);
        host.Do("MovieControl.Goto360Images");
        string[] pictures = List(host, "RoundImageList");
        Assert.Equal(7, pictures.Length);
        Assert.All(pictures, p => Assert.EndsWith(".png", p));
        host.Do("click " + pictures[0]);
        Assert.Equal("texture 4x2", Line(host, "ImageSphere"));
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
        // Back in GUI-Interact the level is rebuilt with an empty URL field, so StreamVideo has
        // nothing to play.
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
        // With the panel shown, a key does not recentre.
        host.Do("key");
        Assert.Equal("yaw 0", Line(host, "CardboardMain"));
        host.Do("MovieControl.HideControlPanel");
        Assert.Contains("panel: hidden, pointer: hidden", host.State());
        host.Do("key");
        Assert.Contains("panel: shown, pointer: shown", host.State());
        // Yaws are world yaws: Head's is CardboardMain's plus its own 30, so 330 + 30 wraps to 0.
        Assert.Equal("yaw 330", Line(host, "CardboardMain"));
        Assert.Equal("yaw 0", Line(host, "Head"));
        host.Do("look 40");
        host.Do("MovieControl.ResetDisplay");
        // Head's own yaw is now 70; CardboardMain turns by -40 to 290, and 290 + 70 wraps to 0.
        Assert.Equal("yaw 290", Line(host, "CardboardMain"));
        Assert.Equal("yaw 0", Line(host, "Head"));
    }

    [Fact]
    public void DownloadSavesWhatTheServerHasKeepsExistingFilesAndReportsProgress()
    {
        string[] files = { "360Images/sample1.png", "360Images/sample2.png", "360Images/sample3.png", "360Images/sample4.png", "360Images/sample5.png",
            "360videos/Apartment_tour.zip", "360videos/kolor-fighter-aircraft-full-hd.zip", "videos/Big_Buck_Bunny.zip", "videos/sintel_trailer.zip" };
        string served = data + "/server";
        foreach (string file in files) { Directory.CreateDirectory(Path.GetDirectoryName(served + "/files/" + file)); File.WriteAllText(served + "/files/" + file, file); }
        File.WriteAllText(Directory.CreateDirectory(data + "/videos").FullName + "/Big_Buck_Bunny.mp4", "mine");
        // Port 0 lets the system choose a free port; Urls gives the bound address once started.
        using var server = SampleServer.Start(served, 0);
        // It stays set for the tests that follow.
        HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
        Host host = new Host(data);
        host.Do("GeneralScript.DownloadFiles");
        foreach (string file in files.Where(f => !f.Contains("Bunny")))
            Assert.Equal(file, File.ReadAllText(data + "/" + file.Replace("Images", "images").Replace(".zip", ".mp4")));
        // An existing file is kept, not downloaded over.
        Assert.Equal("mine", File.ReadAllText(data + "/videos/Big_Buck_Bunny.mp4"));
        Assert.False(File.Exists(data + "/360images/sample6.png"));
        Assert.Equal("Download Samples Complete! ", Line(host, "ResponseMessage"));
        Assert.Contains(Line(host, "ProgressSlider"), new[] { "9/10", "10/10" });
    }

    [Fact]
    public void ImageBrowserGoesFromTheRootIntoFoldersAndShowsAJpgOnTheImageSphere()
    {
        Write("/.hidden/a.jpg"); Write("/pic.png"); Write("/photo.jpg", Jpeg3x5);
        Host host = new Host(data);
        host.Do("MovieControl.Goto360Images");
        // Walks down from the root by clicking each segment of the temp folder's path, which
        // assumes '/' separators.
        foreach (string folder in data.Split('/', StringSplitOptions.RemoveEmptyEntries)) host.Do("click " + folder);
        Assert.Equal(new[] { "----->photo.jpg", "360images", "360videos", "videos", "vrexperiences" }, List(host, "FileBox"));
        host.Do("click ----->photo.jpg");
        Assert.Equal("texture 3x5", Line(host, "ImageSphere"));
    }

    [Fact]
    public void PathHelpersGoUpAFolderAndTakeTheFileName()
    {
        MovieControl movies = new MovieControl();
        Assert.Equal("/a", movies.PreviousFolderPath("/a/b"));
        Assert.Equal("/", movies.PreviousFolderPath("/a"));
        // The root has no parent, so it stays "/".
        Assert.Equal("/", movies.PreviousFolderPath("/"));
        // The name keeps its leading "/": "/a/b/c.png" gives "/c.png".
        Assert.Equal("/c.png", new GeneralScript().GetFilenameFromFullPath("/a/b/c.png"));
    }
}
