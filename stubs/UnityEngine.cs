// A stand-in for the Unity engine, not a rebuild of it: it draws nothing, but runs the scene's
// behaviours in fixed steps, with their triggers, the held keys, the GUI labels and the music.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
  }
  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  }
  public struct Color {
    public float r, g, b, a;
    public static readonly Color green = new Color {g = 1, a = 1}, blue = new Color {b = 1, a = 1},
      black = new Color {a = 1}, white = new Color {r = 1, g = 1, b = 1, a = 1};
  }
  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  }
  public static class Mathf {
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Log10(float f) { return (float)Math.Log10(f); }
  }
  public static class Time {
    public const float fixedDeltaTime = 0.02f;
    public static float timeScale = 1;
    public static float deltaTime { get { return fixedDeltaTime*timeScale; } }
  }
  public static class Input {
    // The keys the start holds during this step
    public static string[] keys = new string[0];
    public static bool GetKey(string name) { return keys.Contains(name); }
  }
  public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
  }
  public static class Screen {
    public static int width = 1024, height = 768;
  }
  public class GUIStyleState { public Color textColor; }
  public class GUIStyle {
    public int fontSize;
    public GUIStyleState normal = new GUIStyleState();
  }
  public static class GUI {
    public static Color backgroundColor;
    private static string shown;
    // Nothing is drawn: a label is printed each time its text changes.
    public static void Label(Rect position, string text, GUIStyle style) {
      if (text != shown) Console.WriteLine(shown = text);
    }
  }

  // Like the engine's own objects, each one is kept until it is destroyed
  public class Object {
    public static HashSet<Object> kept = new HashSet<Object>();
    public Object() { kept.Add(this); }
  }
  public class GameObject : Object {
    public static List<GameObject> scene = new List<GameObject>();
    public string name, tag;
    public int layer;
    public Transform transform;
    internal List<Component> components = new List<Component>();
    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      scene.Add(this);
    }
    public Component AddComponent(Type type) {
      Component component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      return component;
    }
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
    public static GameObject FindGameObjectWithTag(string tag) { return scene.Find(o => o.tag == tag); }
  }
  public class Component {
    public GameObject gameObject;
    public Transform transform { get { return gameObject.transform; } }
    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
  }
  public class Transform : Component {
    public Vector3 position;
    public void Translate(Vector3 v) { position = new Vector3(position.x + v.x, position.y + v.y, position.z + v.z); }
  }
  public class MonoBehaviour : Component {
    internal bool started;
    public static void Destroy(Object o) { Object.kept.Remove(o); GameObject.scene.Remove(o as GameObject); }
    // Scripts declare their messages as private methods, so they are found by name.
    internal void Send(string message, params object[] args) {
      GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
  }

  public class Shader {
    public string name;
    public static Shader Find(string name) { return new Shader {name = name}; }
  }
  public class Texture2D : Object {
    public int width, height;
    public Color[] pixels;
    public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width*height]; }
    public void SetPixel(int x, int y, Color color) { pixels[y*width + x] = color; }
    public void Apply() {} // nothing is uploaded, as nothing is drawn
  }
  public class Material : Object {
    public Shader shader;
    public Texture2D mainTexture;
    public Color color;
  }
  public class Mesh : Object {
    public string name;
    public Vector3[] vertices;
    public Vector2[] uv;
    public int[] triangles;
    public void RecalculateNormals() {} // normals only serve drawing
  }
  public class MeshFilter : Component { public Mesh mesh; }
  public class MeshRenderer : Component { public Material material = new Material(); }

  public class Collider2D : Component {
    public bool isTrigger;
  }
  public class PolygonCollider2D : Collider2D {
    public Vector2[] points;
    internal HashSet<Collider2D> touching = new HashSet<Collider2D>();
    // The points are local to the object, which moves without turning or scaling.
    Vector2[] World() {
      return points.Select(p => new Vector2(p.x + transform.position.x, p.y + transform.position.y)).ToArray();
    }
    internal bool Overlaps(PolygonCollider2D other) {
      Vector2[] mine = World(), theirs = other.World();
      return mine.Any(p => Inside(p, theirs)) || theirs.Any(p => Inside(p, mine));
    }
    // Even-odd rule: a point is inside when a ray from it crosses the outline an odd number of times.
    static bool Inside(Vector2 p, Vector2[] polygon) {
      bool inside = false;
      for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++) {
        Vector2 a = polygon[i], b = polygon[j];
        if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x)*(p.y - a.y)/(b.y - a.y) + a.x) inside = !inside;
      }
      return inside;
    }
  }

  public class AudioClip {
    public int samples, channels, frequency;
    internal float[] data;
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
      return new AudioClip {samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples*channels]};
    }
    public bool SetData(float[] data, int offsetSamples) {
      Array.Copy(data, 0, this.data, offsetSamples*channels, data.Length);
      return true;
    }
  }
  public class AudioSource : Component {
    public AudioClip clip;
    public bool isPlaying;
    public int timeSamples;
    public void Play() { timeSamples = 0; isPlaying = true; }
    // Plays on in real time, so the game over's timeScale of 0 does not stop the music.
    internal void Advance() {
      if (!isPlaying) return;
      timeSamples = Math.Min(timeSamples + (int)(clip.frequency*Time.fixedDeltaTime), clip.samples);
      isPlaying = timeSamples < clip.samples;
    }
    // The last samples played on the channel, ending at the play position; silence before the start.
    public void GetOutputData(float[] samples, int channel) {
      for (int i = 0; i < samples.Length; i++) {
        int s = timeSamples - samples.Length + i;
        samples[i] = isPlaying && s >= 0 ? clip.data[s*clip.channels + channel] : 0;
      }
    }
  }

  // The engine's loop: the start calls Step once for each fixed step.
  public static class Engine {
    static List<T> All<T>() { return GameObject.scene.SelectMany(o => o.components.OfType<T>()).ToList(); }
    public static void Step() {
      foreach (AudioSource source in All<AudioSource>()) source.Advance();
      foreach (MonoBehaviour b in All<MonoBehaviour>()) {
        if (!b.started) b.Send("Start");
        b.started = true;
      }
      foreach (MonoBehaviour b in All<MonoBehaviour>()) b.Send("FixedUpdate");
      List<PolygonCollider2D> colliders = All<PolygonCollider2D>();
      foreach (PolygonCollider2D body in colliders.Where(c => !c.isTrigger)) {
        foreach (PolygonCollider2D wall in colliders.Where(c => c.isTrigger)) {
          if (!body.Overlaps(wall)) body.touching.Remove(wall);
          else if (body.touching.Add(wall)) {
            foreach (MonoBehaviour b in body.gameObject.components.OfType<MonoBehaviour>()) b.Send("OnTriggerEnter2D", wall);
          }
        }
      }
      foreach (MonoBehaviour b in All<MonoBehaviour>()) b.Send("OnGUI");
    }
  }
}
