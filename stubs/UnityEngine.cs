// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), which cannot be had here. It is not the
// engine: no rendering and no physics, only the objects, components, messages, coroutines, transforms, scenes, input
// and time that the game's scripts use, stepped frame by frame by the host in example/ through Engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Only a GameObject can be copied here, as the cast shows; Unity also clones a component
        /// together with its object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject;
            var copy = source.Copy(null);
            copy.name += "(Clone)";
            copy.transform.position = source.transform.position;
            if (!Engine.loading && copy.activeInHierarchy)
            {
                copy.Notify(true);
            }
            return copy as T;
        }

        /// <summary>
        /// Takes effect at once and never sends OnDestroy; Unity finishes destroying at the end of
        /// the frame and calls OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.Remove();
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // Components of the given type on active objects.
        public static Object[] FindObjectsOfType(Type type) =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Component => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag => go.tag;
        public T GetComponent<T>() => go.GetComponent<T>();

        /// <summary>
        /// A shallow copy: a field that points at another object of the copied hierarchy still
        /// points at the original, whereas Unity's Instantiate points it at the matching clone.
        /// </summary>
        internal virtual Component CopyTo(GameObject target)
        {
            var copy = (Component)MemberwiseClone();
            copy.go = target;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Advance())
            {
                Coroutine.running.Add(coroutine);
            }
            return coroutine;
        }

        public static void print(object message) => Console.WriteLine(message);

        internal override Component CopyTo(GameObject target)
        {
            var copy = (MonoBehaviour)base.CopyTo(target);
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is taken; Unity throws when it is set to a tag the project does not define.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { go = this };
            components.Add(component);
            if (!Engine.loading && activeInHierarchy && component is MonoBehaviour script)
            {
                Wake(script);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!Engine.loading && was != activeInHierarchy)
            {
                Notify(value);
            }
        }

        // Tells the scripts of this object and its active children that they were turned on or off.
        internal void Notify(bool on)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToArray())
            {
                if (on)
                {
                    Wake(script);
                }
                else if (script.enabled)
                {
                    Engine.Send(script, "OnDisable");
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.Notify(on);
                }
            }
        }

        static void Wake(MonoBehaviour script)
        {
            if (!script.awoken)
            {
                script.awoken = true;
                Engine.Send(script, "Awake");
            }
            if (script.enabled)
            {
                Engine.Send(script, "OnEnable");
            }
        }

        /// <summary>
        /// Matches the whole name only; Unity also reads a name with slashes as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A message that no script has is skipped silently; Unity's default RequireReceiver logs
        /// an error for it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Send(script, methodName, value);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            copy.components.AddRange(components.Skip(1).Select(c => c.CopyTo(copy)));
            foreach (var child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        internal void Remove()
        {
            if (activeInHierarchy)
            {
                Notify(false);
            }
            foreach (var g in Tree().ToList())
            {
                all.Remove(g);
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            transform.parent?.children.Remove(transform);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        Transform up;

        // Setting the parent keeps the world position; children follow their parent's position and scale.
        public Transform parent
        {
            get => up;
            // Only the world position is kept; Unity's parent setter keeps world rotation and
            // scale as well, whereas here localScale stays and world scale follows the new parent.
            set
            {
                var p = position;
                up?.children.Remove(this);
                up = value;
                value?.children.Add(this);
                position = p;
            }
        }

        Vector3 scale => up == null ? localScale : Vector3.Scale(up.scale, localScale);

        public Vector3 position
        {
            get => up == null ? localPosition : up.position + Vector3.Scale(up.scale, localPosition);
            set
            {
                var d = up == null ? value : value - up.position;
                var s = up == null ? Vector3.one : up.scale;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        // No object in these scenes is rotated under a parent, so rotation is the local one.
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public void Translate(Vector3 translation) => position += rotation * translation;
        public Transform GetChild(int index) => children[index];
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator -(Vector2 a) => a * -1;
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Degrees about z, then x, then y, in the engine's order.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.PI / 360, s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            var q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        // Degrees from 0 to 360, the inverse of Euler.
        public Vector3 eulerAngles => new Vector3(
            Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    // Each copy of a Renderer gets its own Material.
    public class Renderer : Component
    {
        public Material material = new Material();

        internal override Component CopyTo(GameObject target)
        {
            var copy = (Renderer)base.CopyTo(target);
            copy.material = new Material { mainTexture = material.mainTexture };
            return copy;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
    }

    public class Collider : Component { }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Writes the clip's name instead of playing sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound: " + clip.name);
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    // Keeps the state it is told to play; every state lasts one second.
    public class Animator : Behaviour
    {
        public string state { get; private set; }
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = 1 };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.TryGetValue(key, out var value) ? value : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static double now;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool mouseDown, escapeUp;
        /// <summary>
        /// Only the left button, index 0, is ever down here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Escape && escapeUp;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static void LoadLevel(int index) => Engine.pending = index;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Runs to its first yield at once, then goes on after Update: next frame, or once a WaitForSeconds has passed.
    public class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int resumeFrame;
        double resumeTime;

        internal bool Advance()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeFrame = Time.frameCount + 1;
            // A yielded IEnumerator or Coroutine waits one frame here, like any value other than
            // WaitForSeconds; Unity waits for the nested routine to finish.
            resumeTime = Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }

        internal static void StepAll()
        {
            foreach (var c in running.ToArray())
            {
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    running.Remove(c);
                }
                else if (Time.frameCount >= c.resumeFrame && Time.now >= c.resumeTime - 1e-4 && !c.Advance())
                {
                    running.Remove(c);
                }
            }
        }
    }

    // The host's side: the build's scenes, and one frame at a time with that frame's input.
    public static class Engine
    {
        static (string name, Action build)[] scenes = { };
        internal static bool loading;
        internal static int pending = -1;

        public static void SetScenes(params (string name, Action build)[] build) => scenes = build;

        internal static int IndexOf(string name) => Array.FindIndex(scenes, s => s.name == name);

        // Destroys every object of the scene, builds the new one, then wakes its active objects.
        public static void LoadScene(int index)
        {
            pending = -1;
            GameObject.all.Where(g => g.transform.parent == null).ToList().ForEach(Object.Destroy);
            Application.loadedLevel = index;
            loading = true;
            scenes[index].build();
            loading = false;
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null && g.activeSelf).ToList())
            {
                g.Notify(true);
            }
        }

        // A button's click comes after Start, as the UI's own Update gives it.
        public static void Step(float deltaTime, bool mouseDown = false, bool escapeUp = false, Action click = null)
        {
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;
            Input.mouseDown = mouseDown;
            Input.escapeUp = escapeUp;
            foreach (var script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (Live(script) && !script.started)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            click?.Invoke();
            // Only Start and Update are sent by the frame; Unity also sends FixedUpdate and
            // LateUpdate, which scripts here never get.
            foreach (var script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (Live(script) && script.started)
                {
                    Send(script, "Update");
                }
            }
            Coroutine.StepAll();
            DG.Tweening.Tweener.StepAll(deltaTime);
            Input.mouseDown = Input.escapeUp = false;
            if (pending >= 0)
            {
                LoadScene(pending);
            }
        }

        static bool Live(MonoBehaviour script) => script != null && script.enabled && script.gameObject.activeInHierarchy;

        // Calls a script's message by name, private ones too.
        internal static void Send(Component script, string message, params object[] args)
        {
            var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>
        /// A name not among the scenes gives -1, so nothing loads and nothing is logged; Unity logs
        /// an error for a scene missing from the build.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.pending = Engine.IndexOf(sceneName);
    }
}
