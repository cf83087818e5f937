/*
 * Browses the device file system from its root, listing non-hidden folders and .jpg files as
 * buttons under FileBox, and paints a chosen image onto the ImageSphere object's material. Folder
 * buttons go back through FileSelect, which destroys every FileView-tagged object and refills the
 * list for that folder. Image buttons load their file with LoadPNG. The remaining methods switch
 * scenes by build index and re-centre the view.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

[System.Serializable]
public class ImageFileObject
{
    public string Name;
    public string Background;
    public string Icon;
}

public class ImageControl : MonoBehaviour
{
    public GameObject ImageFileObject;

    Text txt;
    Button b;
    public Transform FileBox;
    public GameObject globe;

    private GameObject folders;
    private GameObject files;

    // Use this for initialization
    void Start()
    {
        FillViewer("/");
    }

    // Update is called once per frame
    void Update()
    {
     }

    public void FillViewer(string startPath)
    {
        int total = 0;
        DirectoryInfo dir = new DirectoryInfo(startPath);
        // Retrieves the directory of the current directory.
        DirectoryInfo[] dirs = dir.GetDirectories();
        total += dirs.Length;
        foreach (DirectoryInfo dinfo in dirs)
        {
            // Names starting with a dot are skipped as hidden. A slash is appended to each folder
            // path before it becomes the button's value.
            if (dinfo.Name.ToString().Substring(0, 1) != ".")
            {
                folders = (GameObject)Instantiate(Resources.Load("FolderView"));
                folders.transform.SetParent(FileBox);
                folders.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                folders.transform.localPosition = new Vector3(0f, 0f, 0f);
                folders.GetComponentInChildren<Text>().text = dinfo.Name.ToString();
                Button listener = folders.GetComponent<Button>();
                AddListener(listener, dinfo.FullName.ToString() + "/");
            }
        }


        FileInfo[] files = dir.GetFiles("*.*");
        total += files.Length;
        foreach (FileInfo fin in files)
        {
            // Matching is a case-sensitive search for ".jpg" anywhere in the path text, so a file
            // named "a.JPG" is not listed.
            if (fin.ToString().IndexOf(".jpg") > 0)
            {
                this.files = (GameObject)Instantiate(Resources.Load("VideoView"));
                this.files.transform.SetParent(FileBox);
                this.files.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                this.files.transform.localPosition = new Vector3(0f, 0f, 0f);
                this.files.GetComponentInChildren<Text>().text = "----->" + fin.Name.ToString();
                Button filelistener = this.files.GetComponent<Button>();
                AddListener(filelistener, fin.FullName.ToString());
            }
        }
    }


    void AddListener(Button b, string value)
    {
        // Passing the path through this method gives every lambda its own captured value, so each
        // button reports its own path.
        b.onClick.AddListener(() => FileSelect(value));
    }

    public void FileSelect(string filePath)
    {
        // Any path that does not contain ".jpg" is treated as a folder. FillViewer only adds
        // buttons, so the old ones are destroyed before the list is refilled.
        if (filePath.IndexOf(".jpg") > 0)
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

    public void HideControlPanel()
    {
        GameObject.Find("ControlPanel").SetActive(false);
        GameObject.Find("GazePointer").SetActive(false);
    }

    public void LoadImageToSphere(string filepath)
    {
        globe = GameObject.Find("ImageSphere");
        Texture2D tex = LoadPNG(filepath);
        if (tex != null)
        {
            globe.GetComponent<Renderer>().material.mainTexture = tex;
        }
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

    public static Texture2D LoadPNG(string filePath)
    {

        Texture2D tex = null;

        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            // Returns null when the file is missing. LoadImage decodes both PNG and JPG data,
            // which is why .jpg files load through this method.
            tex = new Texture2D(2, 2);  //The size does not matter as it will be overwritten by LoadImage()
            tex.LoadImage(fileData);
        }
        return tex;
    }

    public void ResetDisplay()
    {
        // Performs the same yaw re-centring as GeneralScript.Update, without showing the panel
        // again.
        Vector3 cameraRotation = GameObject.Find("Head").transform.rotation.eulerAngles;
        GameObject.Find("CardboardMain").transform.Rotate(0f, -cameraRotation.y, 0f);
    }

}
