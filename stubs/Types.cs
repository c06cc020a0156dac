// Stand-in for the Unity engine (not Unity): values, components and services that the scripts in src/
// call, with only those members. There is no physics, sound or drawing: the host (play/) delivers contacts
// and shows what was played and drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

/// <summary>
/// Kept as Euler angles in degrees.
/// </summary>
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color green => new Color(0, 1, 0, 1);
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
}

public struct Color32
{
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height) { }
}

public enum TextAnchor { UpperLeft }

public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

public class GUIStyleState { public Color textColor; }

public class GUIStyle
{
    public TextAnchor alignment;
    public int fontSize;
    public GUIStyleState normal = new GUIStyleState();
}

public static class GUI
{
    /// <summary>The last label drawn, for the host to show.</summary>
    public static string label;
    public static void Label(Rect position, string text, GUIStyle style) => label = text;
}

public static class Gizmos
{
    public static Color color;
    /// <summary>What the current frame drew, for the host to show.</summary>
    public static readonly List<string> drawn = new List<string>();
    public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add($"wire sphere {color} radius {radius} at {center}");
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogFormat(string format, params object[] args) => Console.Error.WriteLine(format, args);
}

public static class Time
{
    public static float time, deltaTime, unscaledDeltaTime;
}

public static class Application
{
    public static int targetFrameRate = -1;
}

public static class Screen
{
    public static int width = 1080, height = 1920;
}

public static class Input
{
    public static bool multiTouchEnabled = true;
    /// <summary>Set by the host while the screen is held.</summary>
    public static bool mouseHeld;
    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
}

public static class Random
{
    static readonly System.Random generator = new System.Random();

    /// <summary>The maximum is excluded.</summary>
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

    /// <summary>Both ends are included.</summary>
    public static float Range(float minInclusive, float maxInclusive) =>
        (float)(minInclusive + (maxInclusive - minInclusive) * (generator.Next(int.MaxValue) / (double)(int.MaxValue - 1)));
}

/// <summary>
/// Integers kept as key=value lines in a plain text file, so progress outlives a run.
/// </summary>
public static class PlayerPrefs
{
    static string file = "playerprefs.txt";
    static Dictionary<string, int> values;

    public static string path
    {
        get => file;
        set { file = value; values = null; }
    }

    static Dictionary<string, int> Values => values ??= File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
        : new Dictionary<string, int>();

    public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

    public static void SetInt(string key, int value)
    {
        Values[key] = value;
        File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
    }
}

public class Material
{
    public Color color;
    internal Renderer owner;
}

/// <summary>
/// sharedMaterial is shared with the template and its clones; material makes this renderer's own copy
/// on first use.
/// </summary>
public class Renderer : Component
{
    public Material sharedMaterial = new Material();

    public Material material
    {
        get
        {
            if (sharedMaterial.owner != this) sharedMaterial = new Material { color = sharedMaterial.color, owner = this };
            return sharedMaterial;
        }
    }
}

public class Rigidbody : Component
{
    public float mass = 1;
    public RigidbodyConstraints constraints;
    public Vector3 velocity;
}

public class Collider : Component { }

public class Collision
{
    public Collision(Collider collider) { this.collider = collider; }
    public Collider collider { get; }
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.transform;
}

public class AudioSource : Behaviour
{
    /// <summary>The names of the sources played, for the host to show.</summary>
    public static readonly List<string> played = new List<string>();
    public void Play() => played.Add(gameObject.name);
}

/// <summary>
/// Holds speed and enabled; a clip's one event, when set, is sent to the object after eventTime seconds.
/// </summary>
public class Animator : Behaviour
{
    public float speed = 1;
    public float eventTime;
    public string eventFunction;
    float time;

    void Update()
    {
        if (eventFunction == null || (time += Time.deltaTime * speed) < eventTime) return;
        string function = eventFunction;
        eventFunction = null;
        gameObject.SendMessage(function, null);
    }
}
