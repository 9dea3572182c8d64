using UnityEngine;

public class GameController : MonoBehaviour {
  public float moveSpeed = 3; // in units a second
  public float score = 0;
  private GameObject camera;
  private float[] samples = new float[1024];
  void Start() {
    camera = GameObject.FindGameObjectWithTag("MainCamera");
  }
  void FixedUpdate() {
    // TerrainGen builds ahead of the camera and removes what falls behind it, so moving the
    // camera scrolls the terrain. The score is the distance scrolled.
    camera.transform.Translate(new Vector3(moveSpeed*Time.deltaTime, 0, 0));
    score += moveSpeed*Time.deltaTime;
  }
  // Returns the decibels and the amplitude of the music playing now
  public float[] GetAudioClipInfo() {
    GetComponent<AudioSource>().GetOutputData(samples, 0);
    float sum = 0, squares = 0;
    foreach (float s in samples) {
      sum += Mathf.Abs(s);
      squares += s*s;
    }
    // Decibels relative to full scale, from the root mean square
    return new float[] {20*Mathf.Log10(Mathf.Sqrt(squares/samples.Length)), sum};
  }
}
