// Stand-in for the Unity engine's scene objects (Object, GameObject, Component, Transform, MonoBehaviour):
// Unity is not rebuilt; only what the scripts, the prefab loading and the host call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static Object Instantiate(Object original)
        {
            // Unity adds "(Clone)" to the copy's name; this stub keeps the name unchanged.
            return ((GameObject)original).Clone(null);
        }

        /// <summary>
        /// Only a GameObject can be passed here, and it leaves the scene at once. Unity also takes
        /// components and finishes the destruction after the current frame's updates.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).transform.Detach();
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.Active(GameObject.sceneRoots.ToArray()).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        // The loaded scene's root objects: a new GameObject joins them; the host clears them when the level changes.
        public static readonly List<GameObject> sceneRoots = new List<GameObject>();

        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            sceneRoots.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(System.Type type)
        {
            return Attach((Component)System.Activator.CreateInstance(type));
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            // Searches inactive children too, while Unity by default skips components on inactive
            // objects.
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject Find(string name)
        {
            // Unity's Find also accepts a slash-separated path; this stub matches the name alone.
            return Active(sceneRoots.ToArray()).FirstOrDefault(o => o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Active(sceneRoots.ToArray()).Where(o => o.tag == tag).ToArray();
        }

        // Active objects only: an inactive parent hides its children.
        internal static IEnumerable<GameObject> Active(IEnumerable<GameObject> objects)
        {
            return objects.Where(o => o.active).SelectMany(o => Active(o.transform.children.Select(c => c.gameObject).ToArray()).Prepend(o));
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, active = active };
            foreach (Component component in components.Where(c => !(c is Transform))) copy.Attach(component.Copy());
            if (parent != null) copy.transform.SetParent(parent);
            foreach (Transform child in transform) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        // Started coroutines that have not finished: the host steps each once a frame.
        public static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation;

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
        }

        public void SetParent(Transform newParent)
        {
            // localPosition is kept as it is, while Unity's SetParent by default keeps the world
            // position.
            Detach();
            parent = newParent;
            parent.children.Add(this);
        }

        // Takes the object out of the scene's roots or out of its parent's children.
        internal void Detach()
        {
            if (parent == null) GameObject.sceneRoots.Remove(gameObject);
            else parent.children.Remove(this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * new Quaternion(xAngle, yAngle, zAngle);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    // A turn kept as Euler angles: exact for turns about one axis, the only ones the scripts and the host make.
    public struct Quaternion
    {
        readonly Vector3 angles;

        internal Quaternion(float x, float y, float z)
        {
            angles = new Vector3(x, y, z);
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z)); }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.angles.x + b.angles.x, a.angles.y + b.angles.y, a.angles.z + b.angles.z);
        }

        static float Wrap(float angle)
        {
            return (angle % 360f + 360f) % 360f;
        }
    }
}
