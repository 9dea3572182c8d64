/*
 * Moves the player each physics step, rightward at the GameController's moveSpeed plus keyboard
 * offsets, and ends the game on touching a layer-8 trigger by freezing time and showing the
 * floored score.
 */
using UnityEngine;

public class characterController : MonoBehaviour {
  private GameObject GC;
  private Vector2 charDirection;
  private float characterSpeed = 5;
  private bool theEnd = false;
  private GUIStyle endPopup;
  void Start() {
      endPopup = new GUIStyle(); 
      endPopup.fontSize = 30;
      endPopup.normal.textColor = Color.black;
      GUI.backgroundColor = Color.white;
      GC = GameObject.FindGameObjectWithTag("GameController");
  }
  void FixedUpdate() {
    // Opposite keys cancel: holding w and s adds 5 then -5, leaving y at 0.
    charDirection = new Vector2(GC.GetComponent<GameController>().moveSpeed, 0);
    if (Input.GetKey("w") || Input.GetKey("up")) {
      charDirection += new Vector2(0, characterSpeed);
    }
    if (Input.GetKey("s") || Input.GetKey("down")) {
      charDirection += new Vector2(0, -characterSpeed);
    }
    if (Input.GetKey("a") || Input.GetKey("left")) {
      charDirection += new Vector2(-characterSpeed, 0);
    }
    if (Input.GetKey("d") || Input.GetKey("right")) {
      charDirection += new Vector2(characterSpeed, 0);
    }
    // At speed 5 and deltaTime 0.02 this moves 0.1 units per step.
    transform.Translate(new Vector3(charDirection.x*Time.deltaTime, charDirection.y*Time.deltaTime, 0));
  }
  void OnGUI() {
    if (theEnd) {
      GUI.Label(new Rect(Screen.width/2 - Screen.width*0.15f/2, Screen.height/2 - Screen.height*0.15f/2, Screen.width*0.15f, Screen.height*0.15f), "Game over!\n\nScore: " + Mathf.FloorToInt(GC.GetComponent<GameController>().score), endPopup);
    }
  }
  void OnTriggerEnter2D(Collider2D collision) {
    // Layer 8 is the layer TerrainGen gives every floor and ceiling piece.
    if (collision.gameObject.layer == 8) {
      theEnd = true;
      // A zero timeScale stops FixedUpdate, freezing movement and terrain, while OnGUI keeps
      // drawing the popup.
      Time.timeScale = 0;
    }
  }
}
