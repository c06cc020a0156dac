// Stand-in for the Unity engine (not Unity): its objects, their lifecycle, coroutines and scenes, with
// only the members that the scripts in src/ call. The host program (play/) adds scenes and runs frames
// through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }

public class Object
{
    public string name;
    internal bool destroyed;

    internal Object Clone() => (Object)MemberwiseClone();

    /// <summary>
    /// Clones the template with its children and components; references inside it point at the clone.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        GameObject clone = original.Copy(map);
        foreach (var component in map.Values.OfType<Component>())
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object reference && map.TryGetValue(reference, out var copy))
                    {
                        field.SetValue(component, copy);
                    }
                    else if (value is Object[] references)
                    {
                        var array = (Object[])references.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.TryGetValue(array[i], out var element)) array[i] = element;
                        }
                        field.SetValue(component, array);
                    }
                }
            }
        }
        clone.name = original.name + "(Clone)";
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        Engine.Awake(clone);
        return clone;
    }

    /// <summary>
    /// Unity's Destroy waits until the end of the current frame and accepts any Object, components
    /// included. This stub casts to GameObject and removes the object and all its children at once.
    /// </summary>
    public static void Destroy(Object obj)
    {
        var gameObject = (GameObject)obj;
        gameObject.transform.parent?.children.Remove(gameObject.transform);
        gameObject.MarkDestroyed();
        Engine.objects.RemoveAll(o => o.destroyed);
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    internal List<Component> components = new List<Component>();

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public GameObject gameObject => this;
    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Hiding calls OnDisable on what was active; showing wakes what is now active for the first time.
    /// </summary>
    public void SetActive(bool value)
    {
        // Showing an object here only runs Awake on its new components; Unity also calls OnEnable
        // on its enabled scripts, which this stub never does.
        if (!value && activeInHierarchy) Engine.Broadcast(this, "OnDisable");
        activeSelf = value;
        Engine.Awake(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : class =>
        GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    public T GetComponentInParent<T>() where T : class =>
        GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

    public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

    /// <summary>
    /// Calls the named method, private or not, on each script of this object while it is active.
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
        // A method that no script on the object has is skipped silently here. Unity's SendMessage
        // with its default options logs an error instead.
        if (!activeInHierarchy) return;
        foreach (var component in components.ToList()) Engine.Send(component, methodName, value);
    }

    internal GameObject Copy(Dictionary<Object, Object> map)
    {
        var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        map[this] = copy;
        map[transform] = copy.transform;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localScale = transform.localScale;
        copy.transform.rotation = transform.rotation;
        foreach (var component in components.Skip(1))
        {
            var clone = (Component)component.Clone();
            clone.gameObject = copy;
            clone.awoken = clone.started = false;
            copy.components.Add(clone);
            map[component] = clone;
        }
        foreach (var child in transform.children)
        {
            var childCopy = child.gameObject.Copy(map);
            childCopy.transform.parentTransform = copy.transform;
            copy.transform.children.Add(childCopy.transform);
        }
        return copy;
    }

    internal void MarkDestroyed()
    {
        destroyed = true;
        foreach (var child in transform.children) child.gameObject.MarkDestroyed();
    }
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool awoken, started;

    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

/// <summary>
/// Position is kept relative to the parent; rotation and scale are the object's own.
/// </summary>
public class Transform : Component, IEnumerable
{
    internal Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Quaternion rotation;

    public Vector3 position
    {
        // World position here is the parent's position plus the local position; Unity also applies
        // the parent's rotation and scale.
        get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
        set => localPosition = parentTransform == null ? value : value - parentTransform.position;
    }

    /// <summary>
    /// Setting the parent keeps the world position.
    /// </summary>
    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = world;
        }
    }

    public Vector3 eulerAngles
    {
        get => rotation.eulerAngles;
        set => rotation.eulerAngles = value;
    }

    /// <summary>
    /// The local +z axis after the pitch (x) and yaw (y) angles.
    /// </summary>
    public Vector3 forward
    {
        get
        {
            float pitch = eulerAngles.x * MathF.PI / 180f, yaw = eulerAngles.y * MathF.PI / 180f;
            return new Vector3(MathF.Sin(yaw) * MathF.Cos(pitch), -MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
        }
    }

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
}

public class WaitForSeconds
{
    public readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForEndOfFrame { }

/// <summary>
/// The host's side of the stand-in: the scenes it registers, the objects of the active scene and one
/// frame at a time (Start, Update, coroutines, OnGUI and OnDrawGizmos, end of frame, scene loads).
/// </summary>
public static class Engine
{
    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public float resumeAt;
        public int frame;
        public bool endOfFrame;
    }

    public static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
    public static readonly List<GameObject> objects = new List<GameObject>();
    public static Scene activeScene;
    public static int frameCount;
    internal static int pendingScene = -1;
    static bool loading;
    static readonly List<Routine> routines = new List<Routine>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    public static void Frame()
    {
        frameCount++;
        // The frame time is fixed at one over the target frame rate, or 1/30 when none is set,
        // rather than measured as in Unity, so a run of commands plays the same way each time.
        Time.deltaTime = Time.unscaledDeltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        Time.time += Time.deltaTime;
        Gizmos.drawn.Clear();
        var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
        foreach (var c in live.Where(c => Enabled(c) && !c.started)) { c.started = true; Send(c, "Start"); }
        foreach (var c in live.Where(c => Enabled(c) && c.started)) Send(c, "Update");
        Resume(false);
        foreach (var c in live.Where(Enabled)) { Send(c, "OnGUI"); Send(c, "OnDrawGizmos"); }
        Resume(true);
        if (pendingScene >= 0) Load(pendingScene);
    }

    static bool Enabled(Component c) => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

    /// <summary>
    /// Replaces the active scene at once with the registered scene, built and awake.
    /// </summary>
    public static void Load(int buildIndex)
    {
        foreach (var o in objects) o.destroyed = true;
        objects.Clear();
        routines.Clear();
        activeScene = new Scene { buildIndex = buildIndex, name = scenes[buildIndex].name };
        pendingScene = -1;
        loading = true;
        scenes[activeScene.buildIndex].build();
        loading = false;
        foreach (var o in objects.Where(o => o.transform.parent == null).ToList()) Awake(o);
    }

    /// <summary>
    /// Wakes each component of the object and its children that is active for the first time.
    /// </summary>
    internal static void Awake(GameObject o)
    {
        if (loading || !o.activeInHierarchy) return;
        foreach (var c in o.components.Where(c => !c.awoken).ToList()) { c.awoken = true; Send(c, "Awake"); }
        foreach (var child in o.transform.children.ToList()) Awake(child.gameObject);
    }

    internal static void Broadcast(GameObject o, string methodName)
    {
        foreach (var c in o.components.Where(c => c.awoken).ToList()) Send(c, methodName);
        foreach (var child in o.transform.children.Where(t => t.gameObject.activeSelf).ToList()) Broadcast(child.gameObject, methodName);
    }

    /// <summary>
    /// Calls a message method with the value when it takes one; a method that returns IEnumerator
    /// runs as a coroutine.
    /// </summary>
    internal static void Send(Component c, string methodName, object value = null)
    {
        var key = (c.GetType(), methodName);
        if (!methods.TryGetValue(key, out var method))
        {
            methods[key] = method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        if (method == null) return;
        object result = method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
        if (result is IEnumerator steps) StartCoroutine((MonoBehaviour)c, steps);
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
    {
        var routine = new Routine { owner = owner, steps = steps };
        if (Step(routine)) routines.Add(routine);
    }

    static bool Step(Routine routine)
    {
        if (!routine.steps.MoveNext()) return false;
        routine.resumeAt = Time.time + ((routine.steps.Current as WaitForSeconds)?.seconds ?? 0f);
        routine.frame = frameCount;
        routine.endOfFrame = routine.steps.Current is WaitForEndOfFrame;
        return true;
    }

    /// <summary>
    /// Resumes the coroutines that are due; those whose object is hidden or destroyed stop.
    /// </summary>
    static void Resume(bool endOfFrame)
    {
        foreach (var routine in routines.ToList())
        {
            if (!routine.owner.gameObject.activeInHierarchy)
            {
                routines.Remove(routine);
            }
            else if (routine.endOfFrame == endOfFrame && (endOfFrame || (frameCount > routine.frame && Time.time >= routine.resumeAt - 1e-4f)) && !Step(routine))
            {
                routines.Remove(routine);
            }
        }
    }
}
