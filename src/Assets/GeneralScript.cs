/*
 * Downloads a fixed set of sample images and videos into Application.persistentDataPath, shows
 * progress on a slider and a text label, and brings the control panel back after it has been
 * hidden. DownloadFiles resets the shared counters and starts one fileDownload coroutine per file.
 * Each coroutine either skips a file that already exists or fetches and writes it, then increments
 * progressCounter. Whichever coroutine brings the counter to downloadCount posts the completion
 * message.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
 
/// <summary>
/// This class lets you download file(s) from a server at runtime and save them in the devices directory for retrieval later.
/// </summary>
public class GeneralScript : MonoBehaviour
{
    /// <summary>
    /// Start fills these once and they are shared through static fields. GameObject.Find only
    /// returns active objects, so each must be active when Start runs or the field stays null.
    /// </summary>
    public static GameObject controlPanel;
    public static GameObject gazePointer;
    public static GameObject cardboardMain;
    public static GameObject resetCanvas;

    public string progress;
    public float progressValue;
    public int downloadCount;
    public int progressCounter;

    // Use this for initialization
    void Start()
    {
        controlPanel = GameObject.Find("ControlPanel");
        gazePointer = GameObject.Find("GazePointer");
        cardboardMain = GameObject.Find("CardboardMain");
        resetCanvas = GameObject.Find("ResetCanvas");
    }


    // Update is called once per frame
    void Update()
    {
        //Using a button to reset position, can cause offset in camera, this fixes it.
        if (Input.anyKeyDown && controlPanel.activeSelf == false)
        {
            // Rotating the rig by the negative of the head's yaw makes the direction the user now
            // faces the new forward; e.g. a head yaw of 90 degrees rotates the rig by -90 about Y.
            Vector3 cameraRotation = GameObject.Find("Head").transform.rotation.eulerAngles;
            cardboardMain.transform.Rotate(0f, -cameraRotation.y, 0f);
            controlPanel.SetActive(true);
            gazePointer.SetActive(true);
        }

    }

    public void DownloadFiles()
    {
        Text responseMessage = GameObject.Find("ResponseMessage").GetComponent<Text>();
        responseMessage.text = string.Empty;

        // downloadCount must match the ten StartCoroutine calls below (six images, two 360 videos,
        // two videos), because completion is detected only when progressCounter reaches exactly
        // this number.
        downloadCount = 10; progressCounter = 0;
        GameObject.Find("ProgressSlider").GetComponent<Slider>().value = 0f;
        GameObject.Find("ProgressSlider").GetComponent<Slider>().maxValue = downloadCount;
        
        // The coroutines run side by side. An existing file finishes inside StartCoroutine, since
        // that branch never yields. File.WriteAllBytes does not create the target subfolders;
        // MovieControl.setupFolders makes them.
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample1.png", "/360images/sample1.png"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample2.png", "/360images/sample2.png"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample3.png", "/360images/sample3.png"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample4.png", "/360images/sample4.png"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample5.png", "/360images/sample5.png"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360Images/sample6.png", "/360images/sample6.png"));

        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360videos/Apartment_tour.zip", "/360videos/Apartment_tour.mp4"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/360videos/kolor-fighter-aircraft-full-hd.zip", "/360videos/kolor-fighter-aircraft-full-hd.mp4"));

        StartCoroutine(fileDownload("http://www.vr-samples.example/files/videos/Big_Buck_Bunny.zip", "/videos/Big_Buck_Bunny.mp4"));
        StartCoroutine(fileDownload("http://www.vr-samples.example/files/videos/sintel_trailer.zip", "/videos/sintel_trailer.mp4"));
    }

    public IEnumerator fileDownload(string fromUrl, string toFilePath)
    {
        Text responseMessage = GameObject.Find("ResponseMessage").GetComponent<Text>();
        string fullPath = Application.persistentDataPath + toFilePath;
        if (File.Exists(fullPath) == true)
        {
            Debug.Log("File exists " + toFilePath);
            progressCounter++;
            GameObject.Find("ProgressSlider").GetComponent<Slider>().value = progressCounter;
            responseMessage.text = "File exists " + toFilePath;
        }
        else
        {
            WWW www = new WWW(fromUrl);

            yield return www;

            while (!www.isDone)
            {
                yield return null;
            }

            if (www.size > 0)
            {
                File.WriteAllBytes(fullPath, www.bytes);

                progressCounter++;
                GameObject.Find("ProgressSlider").GetComponent<Slider>().value = progressCounter;
                Debug.Log("Downloaded " + toFilePath + " " + www.text);
                responseMessage.text = "Downloaded " + toFilePath;
            }
            else
            {
                Debug.Log("Failed " + toFilePath + " " + www.error);
                progressCounter++;
                responseMessage.text = "Failed " + toFilePath;
            }
        }

        // Each coroutine checks after its own increment, so only the one that finishes last (the
        // tenth of ten) replaces its per-file message with the completion text.
        if (progressCounter == downloadCount)
        {
            responseMessage.text = "Download Samples Complete! ";
        }
    }


    /// <summary>
    /// Walks IndexOf forward from each slash it finds and returns the text from the last slash on,
    /// slash included; e.g. "a/b/c.png" finds slashes at 1 and 3 and returns "/c.png".
    /// </summary>
    public string GetFilenameFromFullPath(string fullPath)
    {
        string retVal = string.Empty;
        int i = 0;
        while (fullPath.IndexOf("/", i + 1) > 0)
        {
            i = fullPath.IndexOf("/", i + 1);
        }
        retVal = fullPath.Substring(i);
        if (retVal == string.Empty)
        {
            retVal = "/";
        }

        return retVal;
    }
}
