/*
 * Each test rebuilds the static scene with Program.BuildScene and a generated sine clip, holds
 * keys through Input.keys and calls Engine.Step a set number of times. It then checks positions,
 * score, printed labels or the kept objects. Every step lasts Time.fixedDeltaTime, 0.02 s, so 10
 * steps are 0.2 s.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests share the engine's static scene one at a time
public class GameTests {
  static AudioClip Sine(float peak, float seconds, float silence = 0) {
    // Only the first seconds of samples get the 440 Hz sine; the silence after it stays zero, so
    // Sine(0.8f, 1, 5) holds 264600 samples with the last 220500 silent.
    float[] data = new float[(int)(44100*(seconds + silence))];
    for (int i = 0; i < 44100*seconds; i++) data[i] = peak*(float)Math.Sin(2*Math.PI*440*i/44100);
    AudioClip clip = AudioClip.Create("sine", data.Length, 1, 44100, false);
    clip.SetData(data, 0);
    return clip;
  }
  static void Run(int steps, params string[] keys) {
    Input.keys = keys;
    for (int i = 0; i < steps; i++) Engine.Step();
  }
  static T Controller<T>() { return GameObject.FindGameObjectWithTag("GameController").GetComponent<T>(); }
  /// <summary>
  /// Counts back through scene order: 0 is the newest object named Plane, 1 the one before it.
  /// </summary>
  static Mesh Newest(int back) {
    return GameObject.scene.Where(o => o.name.StartsWith("Plane")).Reverse().ElementAt(back).GetComponent<MeshFilter>().mesh;
  }

  [Fact]
  public void HoldingWRaisesTheShipAsItKeepsPaceWithTheCamera() {
    GameObject ship = Program.BuildScene(Sine(0, 1));
    Run(10, "w");
    Assert.Equal(1, ship.transform.position.y, 3);
    Assert.Equal(GameObject.FindGameObjectWithTag("MainCamera").transform.position.x, ship.transform.position.x, 3);
  }

  [Theory]
  [InlineData(0, 1)] // the floor built at the start
  [InlineData(250, 16)] // a generated floor, past the first one's end at 12.1
  public void SteeringIntoAWallEndsTheGame(int straight, int expectedScore) {
    Program.BuildScene(Sine(0, 10));
    TextWriter console = Console.Out;
    StringWriter shown = new StringWriter();
    Console.SetOut(shown);
    // Drives straight, steers down for 30 steps, then idles; once timeScale is 0, Time.deltaTime
    // is 0, so the score stops growing during the idle steps.
    Run(straight);
    Run(30, "s");
    Run(100);
    Console.SetOut(console);
    Assert.Equal(0, Time.timeScale);
    int score = Mathf.FloorToInt(Controller<GameController>().score);
    Assert.Equal(expectedScore, score);
    Assert.Contains("Game over!\n\nScore: " + score, shown.ToString());
  }

  [Fact]
  public void GameControllerMeasuresTheMusicAndScrolls() {
    Program.BuildScene(Sine(0.5f, 1));
    GameController controller = Controller<GameController>();
    // Before any step timeSamples is 0, so the whole window is silence and Log10 of 0 gives
    // negative infinity.
    float[] silence = controller.GetAudioClipInfo();
    Assert.True(silence[0] < -35);
    Assert.Equal(0, silence[1]);
    Run(10);
    float[] info = controller.GetAudioClipInfo();
    // After 10 steps the 1024-sample window is all sine at peak 0.5: the RMS is 0.354, about -9.03
    // dB, and the absolute sum is about 1024·0.5·2/π, or 326.
    Assert.Equal(-9.03, info[0], 0.1);
    Assert.Equal(326, info[1], 5.0);
    Assert.Equal(controller.moveSpeed*0.2f, GameObject.FindGameObjectWithTag("MainCamera").transform.position.x, 3);
    Assert.Equal(controller.moveSpeed*0.2f, controller.score, 3);
  }

  [Fact]
  public void TerrainFollowsLoudMusicAndGoesBackToTheCenterInSilence() {
    Program.BuildScene(Sine(0.8f, 1, 5));
    Run(1);
    // The first step hears the music's first 882 samples after 142 silent ones.
    float amplitude = Controller<GameController>().GetAudioClipInfo()[1];
    Assert.Equal((amplitude - 200)/200 - 1, Newest(1).vertices[2].y - Newest(1).vertices[3].y, 3);
    Run(49);
    Assert.Equal(4.5, Newest(0).vertices[1].y, 3);
    Assert.Equal(-0.5, Newest(1).vertices[2].y, 3);
    // By now the play position is past the one second of sine, so every later window is silent.
    Run(100);
    for (int i = 0; i < 100; i++) {
      Run(1);
      Assert.Equal(-2.5, Newest(1).vertices[2].y, 3);
      Assert.Equal(2.5, Newest(0).vertices[1].y, 3);
    }
  }

  [Fact]
  public void TerrainLeftBehindIsDestroyedWithItsMeshMaterialAndTexture() {
    Program.BuildScene(Sine(0, 10));
    Run(1);
    GameObject first = GameObject.scene.First(o => o.name.StartsWith("Plane"));
    Material material = first.GetComponent<MeshRenderer>().material;
    UnityEngine.Object[] parts = {first, first.GetComponent<MeshFilter>().mesh, material, material.mainTexture};
    Run(430);
    // Destroy takes each object out of Object.kept, so an empty result means all four were
    // destroyed.
    Assert.Empty(parts.Where(UnityEngine.Object.kept.Contains));
  }
}
