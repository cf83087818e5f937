/*
 * Runs the media scenes. On start it makes sure the media folders exist, fills a list of buttons
 * suited to the loaded scene, and plays a URL or path handed over from another scene through the
 * static VideoPath. In GUI-Interact, FillViewer builds a folder browser with a parent-folder
 * button. In CinemaScene, DomeViewer and DomeImageViewer, the Fill*List methods show capped lists
 * from the videos, 360videos or 360images folders. Clicks pass through small AddListener helpers
 * to FileSelect, FileImageSelect or LoadNewImage, which navigate, play through scrMedia, or paint
 * a texture onto a sphere.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

[System.Serializable]
public class FileObject
{
    public string Name;
    public string Background;
    public string Icon;
}

public class MovieControl : MonoBehaviour
{
    public GameObject FileObject;

    Text txt;
    Button b;
    public Transform FileBox;
    public Transform MovieList;
    public Transform RoundMovieList;
    public Transform RoundImageList;
    /// <summary>
    /// Static, so it survives Application.LoadLevel. StreamVideo and Stream360Video set it, and
    /// Start in the next scene reads it and clears it.
    /// </summary>
    public static string VideoPath;

    public MediaPlayerCtrl scrMedia;

    private GameObject folders;
    private GameObject files;
    private GameObject movies;
    private GameObject roundmovies;
    private GameObject roundimages;

    void Start()
    {
        // Runs before any listing because DirectoryInfo.GetFiles throws DirectoryNotFoundException
        // when the folder is missing.
        setupFolders();

        if (Application.loadedLevelName == "GUI-Interact")
        {
            FillViewer(Application.persistentDataPath);
        }

        if (Application.loadedLevelName == "CinemaScene") { FillMovieList(); }

        if (Application.loadedLevelName == "DomeViewer") { Fill360MovieList(); }

        if (Application.loadedLevelName == "DomeImageViewer") { Fill360ImageList();  }

        if (Application.loadedLevelName == "DomeViewer" || Application.loadedLevelName == "CinemaScene")
        {
            if (VideoPath != string.Empty && VideoPath != null)
            {
                if (VideoPath.IndexOf("http") >= 0)
                {
                    LoadNewMovie(VideoPath);
                }
                else
                {
                    LoadNewMovie("file://" + VideoPath);
                }
                // Clearing it stops a later load of this scene from playing the same video again.
                VideoPath = string.Empty;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Fill360ImageList()
    {
        int count = 0;
        string startPath = Application.persistentDataPath + "/360images/";

        DirectoryInfo dir = new DirectoryInfo(startPath);
        // Retrieves the files of the current directory.
        FileInfo[] finfos = dir.GetFiles("*.*");
        foreach (FileInfo fin in finfos)
        {
            // At most seven image buttons are made. Further files are still iterated but skipped.
            if (count < 7)
            {
                if (fin.ToString().IndexOf(".png") > 0)
                {
                    roundimages = (GameObject)Instantiate(Resources.Load("ImageButton"));
                    roundimages.transform.SetParent(RoundImageList);
                    roundimages.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    roundimages.transform.localPosition = new Vector3(0f, 0f, 0f);
                    roundimages.GetComponentInChildren<Text>().text = fin.Name.ToString();
                    Button filelistener = roundimages.GetComponent<Button>();
                    // Image buttons go through FileImageSelect, which paints ImageSphere rather
                    // than the video sphere.
                    AddImageListener(filelistener, fin.FullName.ToString());
                    count++;
                }
            }
        }
    }

    public void Fill360MovieList()
    {
        int count = 0;
        string startPath = Application.persistentDataPath + "/360videos/";

        DirectoryInfo dir = new DirectoryInfo(startPath);
        // Retrieves the files of the current directory.
        FileInfo[] files = dir.GetFiles("*.*");
        foreach (FileInfo fin in files)
        {
            // Capped at six movie buttons. A file counts if ".mp4", ".mov" or ".avi" appears
            // anywhere in its path, matched case-sensitively.
            if (count < 6)
            {
                if (fin.ToString().IndexOf(".mp4") > 0 || fin.ToString().IndexOf(".mov") > 0 || fin.ToString().IndexOf(".avi") > 0)
                {
                    roundmovies = (GameObject)Instantiate(Resources.Load("MovieButton"));
                    roundmovies.transform.SetParent(RoundMovieList);
                    roundmovies.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    roundmovies.transform.localPosition = new Vector3(0f, 0f, 0f);
                    roundmovies.GetComponentInChildren<Text>().text = fin.Name.ToString();
                    Button filelistener = roundmovies.GetComponent<Button>();
                    AddListener(filelistener, fin.FullName.ToString());
                    count++;
                }
            }
        }

    }
    public void FillMovieList()
    {
        int count =0;
        string startPath = Application.persistentDataPath + "/videos/";
  
        DirectoryInfo dir = new DirectoryInfo(startPath);
        // Retrieves the files of the current directory.
        FileInfo[] files = dir.GetFiles("*.*");
        foreach (FileInfo fin in files)
        {
            if (count < 6)
            {
                if (fin.ToString().IndexOf(".mp4") > 0 || fin.ToString().IndexOf(".mov") > 0 || fin.ToString().IndexOf(".avi") > 0)
                {
                    movies = (GameObject)Instantiate(Resources.Load("MovieButton"));
                    movies.transform.SetParent(MovieList);
                    movies.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    movies.transform.localPosition = new Vector3(0f, 0f, 0f);
                    movies.GetComponentInChildren<Text>().text = fin.Name.ToString();
                    Button filelistener = movies.GetComponent<Button>();
                    AddListener(filelistener, fin.FullName.ToString());
                    count++;
                }
            }
        }

    }

    public void HideControlPanel()
    {
        GameObject.Find("ControlPanel").SetActive(false);
        GameObject.Find("GazePointer").SetActive(false);
    }

    public void setupFolders()
    {
        string mainFolder = Application.persistentDataPath;
        // Creates the folders that the Fill*List methods and the GeneralScript downloads rely on.
        // Folders that already exist are left alone.
        if (!Directory.Exists(mainFolder + "/videos")) {  Directory.CreateDirectory(mainFolder + "/videos"); }
        if (!Directory.Exists(mainFolder + "/360videos")) { Directory.CreateDirectory(mainFolder + "/360videos"); }
        if (!Directory.Exists(mainFolder + "/360images")) { Directory.CreateDirectory(mainFolder + "/360images"); }
        if (!Directory.Exists(mainFolder + "/vrexperiences")) { Directory.CreateDirectory(mainFolder + "/vrexperiences"); }
    }

    /// <summary>
    /// Returns everything before the last slash found from index 1 on; e.g. "/a/b/c" gives "/a/b".
    /// For "/a" no slash is found after index 0, so i stays 0, the substring is empty, and the
    /// result becomes "/".
    /// </summary>
    public string PreviousFolderPath(string path)
    {
        string retVal = string.Empty;
        int i = 0;
        while (path.IndexOf("/", i + 1) > 0)
        {
            i = path.IndexOf("/", i + 1);
        }
        retVal = path.Substring(0, i);
        if (retVal == string.Empty)
        {
            retVal = "/";
        }
        return retVal;
    }

    public void FillViewer(string startPath)
    {
        int total = 0;
        DirectoryInfo dir = new DirectoryInfo(startPath);
        // Retrieves the directory of the current directory.
        DirectoryInfo[] dirs = dir.GetDirectories();
        total += dirs.Length;

        // The first button, labelled "/", points at the parent folder so the user can move up a
        // level. It goes through FileSelect like any other folder.
        folders = (GameObject)Instantiate(Resources.Load("FolderView"));
        folders.transform.SetParent(FileBox);
        folders.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        folders.transform.localPosition = new Vector3(0f, 0f, 0f);
        folders.GetComponentInChildren<Text>().text = "/";
        Button parentlistener = folders.GetComponent<Button>();
        AddListener(parentlistener, PreviousFolderPath(startPath));

        foreach (DirectoryInfo dinfo in dirs)
        {
            // Dot-named folders are hidden. Folder paths are passed without a trailing slash,
            // which PreviousFolderPath needs in order to go up one level rather than stay in the
            // same folder.
            if (dinfo.Name.ToString().Substring(0, 1) != ".")
            {
                folders = (GameObject)Instantiate(Resources.Load("FolderView"));
                folders.transform.SetParent(FileBox);
                folders.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                folders.transform.localPosition = new Vector3(0f, 0f, 0f);
                folders.GetComponentInChildren<Text>().text = dinfo.Name.ToString();
                Button listener = folders.GetComponent<Button>();
                AddListener(listener, dinfo.FullName.ToString());

            }
        }
    

        FileInfo[] files = dir.GetFiles("*.*");
        total += files.Length;
        foreach (FileInfo fin in files)
        {
            if (fin.ToString().IndexOf(".png") > 0 || fin.ToString().IndexOf(".mp4") > 0 || fin.ToString().IndexOf(".mov") > 0 || fin.ToString().IndexOf(".avi") > 0)
            {
                this.files = (GameObject)Instantiate(Resources.Load("VideoView"));
                this.files.transform.SetParent(FileBox);
                this.files.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                this.files.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.files.GetComponentInChildren<Text>().text = "----->" + fin.Name.ToString();
                Button filelistener = this.files.GetComponent<Button>();
                // PNG files open on the video sphere through LoadNewImage. Movie files go through
                // FileSelect and play.
                if (fin.ToString().IndexOf(".png") > 0)
                {
                    AddImageViewerListener(filelistener, fin.FullName.ToString());

                }
                else
                {
                    AddListener(filelistener, fin.FullName.ToString());
                }
            }
        }

    }


    void AddListener (Button b, string value)
    {
        // Each call captures its own value parameter, so every button keeps its own path.
        b.onClick.AddListener(() => FileSelect(value));
    }

    void AddImageListener (Button b, string value)
    {
        b.onClick.AddListener(() => FileImageSelect(value));
    }

    void AddImageViewerListener(Button b, string value)
    {
        b.onClick.AddListener(() => LoadNewImage(value));
    }

    public void LoadNewImage(string path)
    {
        // The video is paused and the panel hidden before the VideoManager renderer's texture is
        // replaced by the image. A missing file leaves the material as it was.
        Pause();
        HideControlPanel();
        GameObject VideoSphere = GameObject.Find("VideoManager");
        Texture2D tex = LoadPNG(path);
        if (tex != null)
        {
            VideoSphere.GetComponent<Renderer>().material.mainTexture = tex;
        }
    }

    public void FileSelect(string filePath)
    {
        // Paths with a movie extension play as local files. Anything else, including the parent
        // button's path, is treated as a folder: every FileView-tagged object is destroyed and the
        // list is rebuilt for that folder.
        if (filePath.IndexOf(".mp4") > 0 || filePath.IndexOf(".mov") > 0 || filePath.IndexOf(".avi") > 0)
        {
            HideControlPanel();
            LoadNewMovie("file://" + filePath);
        }
        else
        {
            GameObject[] objs = GameObject.FindGameObjectsWithTag("FileView");
                foreach (GameObject obj in objs)
                {
                GameObject.Destroy(obj);
                }
            FillViewer(filePath);
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void LoadNewMovie(string path)
    {
        // Any exception from loading or playing is caught and dropped, so a failure shows nothing
        // to the user.
        try
        {
            scrMedia.Load(path);
            scrMedia.Play();
        }
        catch
        {
        }
    }

    public void FileImageSelect(string filePath)
    {
        // Used by the 360 image list. A PNG path goes to the ImageSphere object; any other path is
        // browsed as a folder.
        if (filePath.IndexOf(".png") > 0)
        {
            LoadImageToSphere(filePath);
        }
        else
        {

            GameObject[] objs = GameObject.FindGameObjectsWithTag("FileView");
            foreach (GameObject obj in objs)
            {
                GameObject.Destroy(obj);
            }
            FillViewer(filePath);
        }
    }

    public void LoadImageToSphere(string filepath)
    {
        GameObject ImageSphere = GameObject.Find("ImageSphere");
        Texture2D tex = LoadPNG(filepath);
        if (tex != null)
        {
            ImageSphere.GetComponent<Renderer>().material.mainTexture = tex;
        }
    }


    public void Play()
    {
        scrMedia.Play();
        HideControlPanel();
    }

    public void Stop()
    {
        scrMedia.Stop();
    }

    public void Pause()
    {
        scrMedia.Pause();
    }

    public void Unload()
    {
        scrMedia.UnLoad();
    }

    public void Goto360Images()
    {
        Application.LoadLevel(3);
    }

    public void Goto360()
    {
        Application.LoadLevel(2);
    }

    public void GotoCinema()
    {
        Application.LoadLevel(1);
    }

    public void LeaveVR()
    {
        Application.LoadLevel(0);
    }

    public void StreamPlay()
    {

        GameObject go = GameObject.Find("URL path");
        InputField stringfield = go.GetComponent<InputField>();
        MovieControl.VideoPath = stringfield.text;
        scrMedia.Load(MovieControl.VideoPath);
        scrMedia.Play();
    }

    public void StreamVideo()
    {

        GameObject go = GameObject.Find("URL path");
        InputField stringfield = go.GetComponent<InputField>();
        MovieControl.VideoPath = stringfield.text;
        // Loads level 1, the same index GotoCinema uses. Start there picks up VideoPath.
        Application.LoadLevel(1);
    }

    public void Stream360Video()
    {

        GameObject go = GameObject.Find("URL path");
        InputField stringfield = go.GetComponent<InputField>();
        MovieControl.VideoPath = stringfield.text;
        // Loads level 2, the index Goto360 uses. Start plays VideoPath only if that scene is
        // DomeViewer or CinemaScene.
        Application.LoadLevel(2);
    }

    public static Texture2D LoadPNG(string filePath)
    {

        Texture2D tex = null;

        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            // Returns null for a missing file, and callers check for null before replacing a
            // texture.
            tex = new Texture2D(2, 2);  //The size does not matter as it will be overwritten by LoadImage()
            tex.LoadImage(fileData);
        }
        return tex;
    }

    public void ResetDisplay()
    {
        // Rotates the rig about Y by the opposite of the head's yaw, so the current view direction
        // becomes forward; e.g. a yaw of 30 turns the rig by -30.
        Vector3 cameraRotation = GameObject.Find("Head").transform.rotation.eulerAngles;
        GameObject.Find("CardboardMain").transform.Rotate(0f, -cameraRotation.y, 0f);
    }
}
