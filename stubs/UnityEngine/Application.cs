// Stand-in for the Unity engine's Application, Input, Debug and Resources: what the scripts call, and the fields
// through which the host (Unity's player) hands in the data folder and key presses and takes level changes and quitting.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath;
        public static string loadedLevelName;
        public static int levelToLoad = -1;  // set by LoadLevel; the host loads it at the end of the frame
        public static bool isQuitting;

        public static void LoadLevel(int index)
        {
            levelToLoad = index;
        }

        public static void Quit()
        {
            isQuitting = true;
        }
    }

    public static class Input
    {
        public static bool anyKeyDown;  // the host sets it for the frame after a key press
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        // Reads Resources/NAME.prefab beside the build: Unity's text prefab form, parents before children,
        // each GameObject before its Transform and its components (named by m_EditorClassIdentifier).
        public static Object Load(string path)
        {
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            Dictionary<string, Transform> transforms = new Dictionary<string, Transform>();
            GameObject root = null;
            // A missing prefab throws FileNotFoundException here; Unity's Resources.Load gives
            // null.
            string text = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".prefab"));
            foreach (string document in text.Split("--- !u!").Skip(1))
            {
                Dictionary<string, string> fields = Regex.Matches(document, @"^\s+(\w+): *(.*?)\s*$", RegexOptions.Multiline)
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                string id = Regex.Match(document, @"&(\d+)").Groups[1].Value;
                string type = document.Split('\n')[1].Trim();
                if (type == "GameObject:")
                {
                    objects[id] = new GameObject(fields["m_Name"]) { tag = fields["m_TagString"] };
                    objects[id].SetActive(fields["m_IsActive"] == "1");
                    continue;
                }
                GameObject owner = objects[FileId(fields["m_GameObject"])];
                if (type == "Transform:")
                {
                    transforms[id] = owner.transform;
                    string father = FileId(fields["m_Father"]);
                    if (father == "0") root = owner;
                    else owner.transform.SetParent(transforms[father]);
                }
                else
                {
                    string className = fields["m_EditorClassIdentifier"].Split("::")[1];
                    Component component = owner.AddComponent(typeof(Object).Assembly.GetType(className));
                    if (component is UI.Text label) label.text = fields["m_Text"];
                }
            }
            GameObject.sceneRoots.Remove(root);  // an asset, not part of the scene
            return root;
        }

        static string FileId(string reference)
        {
            return Regex.Match(reference, @"fileID: (\d+)").Groups[1].Value;
        }
    }
}
