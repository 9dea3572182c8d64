// The start does the host's part of the engine: it loads the music, builds the scene the scripts
// expect and runs fixed steps until the music ends.
using System;
using System.IO;
using UnityEngine;

public static class Program {
  public static void Main(string[] args) {
    GameObject ship = BuildScene(LoadWav(args[0]));
    AudioSource music = GameObject.FindGameObjectWithTag("GameController").GetComponent<AudioSource>();
    while (music.isPlaying) {
      // One line of input a step names the keys held in it
      Input.keys = (Console.ReadLine() ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
      Engine.Step();
    }
    Console.WriteLine("Ship at " + ship.transform.position.x + ", " + ship.transform.position.y);
  }
  public static GameObject BuildScene(AudioClip music) {
    GameObject.scene.Clear();
    Time.timeScale = 1;
    new GameObject("Main Camera").tag = "MainCamera";
    GameObject controller = new GameObject("GameController");
    controller.tag = "GameController";
    AudioSource source = controller.AddComponent<AudioSource>();
    source.clip = music;
    source.Play();
    controller.AddComponent<GameController>();
    controller.AddComponent<TerrainGen>();
    GameObject ship = new GameObject("Ship");
    // Not a trigger, so the walls' triggers fire on it
    ship.AddComponent<PolygonCollider2D>().points = new Vector2[] {
      new Vector2(-0.3f, -0.2f), new Vector2(0.3f, 0), new Vector2(-0.3f, 0.2f)
    };
    ship.AddComponent<characterController>();
    return ship;
  }
  // Reads a 16-bit PCM WAV file, walking its chunks to "fmt " and "data"
  public static AudioClip LoadWav(string path) {
    BinaryReader reader = new BinaryReader(File.OpenRead(path));
    reader.ReadBytes(12);
    int channels = 1, frequency = 44100;
    while (true) {
      string id = new string(reader.ReadChars(4));
      int size = reader.ReadInt32();
      if (id == "data") {
        float[] data = new float[size/2];
        for (int i = 0; i < data.Length; i++) data[i] = reader.ReadInt16()/32768f;
        AudioClip clip = AudioClip.Create(path, data.Length/channels, channels, frequency, false);
        clip.SetData(data, 0);
        return clip;
      }
      byte[] chunk = reader.ReadBytes(size + size%2);
      if (id == "fmt ") {
        channels = BitConverter.ToInt16(chunk, 2);
        frequency = BitConverter.ToInt32(chunk, 4);
      }
    }
  }
}
