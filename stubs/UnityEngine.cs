// Stand-in for the Unity engine: only what the scripts of src/ and the start in example/ call.
// The start builds the scene, sets the input and runs the frames (Engine.Frame); nothing is drawn here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 0) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new(0, 0);
        public static Vector3 one => new(1, 1, 1);
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public struct LayerMask
    {
        public int value;
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);

        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Unity names the copy after the original with "(Clone)" added. Here the copy keeps the
        /// original's name.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(original, map);
            foreach (var (from, to) in map.Where(pair => pair.Key is Component))
            {
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(from);
                        field.SetValue(to, value != null && map.TryGetValue(value, out var inCopy) ? inCopy : value);
                    }
                }
            }
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var behaviour in map.Values.OfType<MonoBehaviour>()) Engine.Awake(behaviour);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            copy.transform.position = position;
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            foreach (var component in original.components)
            {
                var added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (var child in original.transform.children)
            {
                var childCopy = Copy(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        /// <summary>
        /// Unity destroys the object at the end of the frame. This stub takes the object and its
        /// children out of the scene at once.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            obj.transform.parent?.children.Remove(obj.transform);
            Remove(obj);
        }

        private static void Remove(GameObject obj)
        {
            obj.activeSelf = false;
            Engine.Scene.Remove(obj);
            foreach (var child in obj.transform.children) Remove(child.gameObject);
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public int layer;
        public bool activeSelf = true;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Scene.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity runs Awake when an object first becomes active inside SetActive. Here SetActive
        /// only sets the flag, and Awake waits for the next Engine.Frame.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// The Transform is not in the components list, so GetComponent&lt;Transform&gt;() gives
        /// null here, unlike Unity, which returns the transform.
        /// </summary>
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        /// <summary>
        /// Unity calls Awake inside AddComponent on an active object. Here it waits for the next
        /// Engine.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        internal readonly List<Transform> children = new();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                var kept = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = kept;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : new(parent.position.x + localPosition.x, parent.position.y + localPosition.y, parent.position.z + localPosition.z);
            set => localPosition = parent == null ? value : new(value.x - parent.position.x, value.y - parent.position.y, value.z - parent.position.z);
        }

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class Material : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Material material;
    }

    public class Collider2D : Behaviour
    {
        public Vector3 size;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector3 point, LayerMask mask) =>
            Engine.Scene.Where(o => o.activeInHierarchy && (mask.value & 1 << o.layer) != 0)
                .SelectMany(o => o.components.OfType<Collider2D>())
                .FirstOrDefault(c => c.enabled
                    && Math.Abs(point.x - c.transform.position.x) <= c.size.x / 2
                    && Math.Abs(point.y - c.transform.position.y) <= c.size.y / 2);
    }

    /// <summary>
    /// Unity fires animation events at their times in the clip. This stub fires the next event of
    /// the last triggered clip once per Engine.Frame, and an unknown trigger name stops the clip.
    /// </summary>
    public class Animator : Component
    {
        public Dictionary<string, string[]> clips = new();
        private string[] clip;
        private int next;

        public void SetTrigger(string name)
        {
            clip = clips.GetValueOrDefault(name);
            next = 0;
        }

        internal bool IsPlaying => clip != null && next < clip.Length && gameObject.activeInHierarchy;

        internal void FireNextEvent()
        {
            if (!IsPlaying) return;
            string animationEvent = clip[next++];
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(behaviour, animationEvent);
        }
    }

    public class Camera
    {
        public static Camera main;
        private readonly float pixelWidth, pixelHeight, width, height;

        public Camera(float pixelWidth, float pixelHeight, float worldHeight)
        {
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            height = worldHeight;
            width = worldHeight * pixelWidth / pixelHeight;
        }

        public Vector3 ScreenToWorldPoint(Vector3 point) => ViewportToWorldPoint(new(point.x / pixelWidth, point.y / pixelHeight, point.z));

        public Vector3 ViewportToWorldPoint(Vector3 point) => new((point.x - 0.5f) * width, (point.y - 0.5f) * height, point.z);

        public Vector3 WorldToViewportPoint(Vector3 point) => new(point.x / width + 0.5f, point.y / height + 0.5f, point.z);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool leftButton;
        public static bool leftButtonDown;
        public static KeyCode keyDown;

        public static bool GetMouseButton(int button) => button == 0 && leftButton;

        public static bool GetMouseButtonDown(int button) => button == 0 && leftButtonDown;

        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static bool HasQuit { get; private set; }

        public static void Quit() => HasQuit = true;
    }

    public static class Engine
    {
        public static readonly List<GameObject> Scene = new();
        private static readonly HashSet<MonoBehaviour> awoken = new(), started = new();

        public static void Frame()
        {
            var behaviours = Scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours) Awake(behaviour);
            foreach (var behaviour in behaviours)
            {
                if (Runs(behaviour) && started.Add(behaviour)) Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
            {
                if (Runs(behaviour)) Call(behaviour, "Update");
            }
            var playing = Scene.SelectMany(o => o.components.OfType<Animator>()).Where(a => a.IsPlaying).ToList();
            foreach (var animator in playing) animator.FireNextEvent();
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.activeInHierarchy && awoken.Add(behaviour)) Call(behaviour, "Awake");
        }

        internal static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

        private static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Component
    {
        public int sortingOrder;
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
