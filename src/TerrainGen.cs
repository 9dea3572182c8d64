using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class TerrainGen: MonoBehaviour {
  // For readability, the min and max floor/ceiling levels are static for now
  private const float MIN_FLOOR_Y = -4.5f;
  private const float MAX_CEILING_Y = 4.5f;
  private const float DIFFICULTY_INCREMENT = 0.05f;
  private const float DIFFICULTY_INCREMENT_TIME = 10f; // in seconds
  private GameObject camera;
  private GameObject GC;
  public float MESH_WIDTH = 0.5f; // total width of the terrain must be 24.2
  private Queue<GameObject> floor = new Queue<GameObject>();
  private Queue<GameObject> ceiling = new Queue<GameObject>();
  private float firstMeshX = 12.1f, lastMeshX = 12.1f;
  private float lastFloorMeshY = -2.5f;
  private float lastCeilingMeshY = 2.5f;
  private float center = 0;
  private float difficulty = 0;
  private float difficultyTimer = 0;
  public float change = 0;
  private int terrainPieces = 0;
  void Start() {
    camera = GameObject.FindGameObjectWithTag("MainCamera");
    floor.Enqueue(InitializeLevel(true));
    ceiling.Enqueue(InitializeLevel(false));
  }
  void FixedUpdate() {
    difficultyTimer += Time.deltaTime;
    // Counts how many segments are needed to cover from the last segment's right edge to 12.2
    // units right of the camera. The loop runs up to and including that count, so it adds one
    // segment more than the ceiling.
    int meshAmount = Mathf.CeilToInt((camera.transform.position.x + 12.2f - lastMeshX) / MESH_WIDTH);
    for (int i = 0; i <= meshAmount; i++) {
      float[] audioInfo = GetComponent<GameController>().GetAudioClipInfo();
      // audioInfo[1] is the amplitude, audioInfo[0] is the decibels
      if (audioInfo[1] < 200 || audioInfo[0] < -35) {
        if (center <= -1) change = 1;
        // If the loudness is too low or the music stops, the level always goes towards the center
        else if (center >= 1) change = -1;
        else change = -center;
      } else {
        // Maps an amplitude of 200..600 onto a shift of -1..1; for example 300 gives -0.5 and 500
        // gives 0.5. Amplitudes above 600 give shifts greater than 1.
        change = (audioInfo[1]-200)/200 - 1;
      }
      if (change < -1 || change > 1) Debug.Log("change: " + change);
      // If it would otherwise extend past the boundaries, only extend it to the boundaries.
      if (lastFloorMeshY + change < MIN_FLOOR_Y) change = MIN_FLOOR_Y - lastFloorMeshY;
      else if (lastCeilingMeshY + change > MAX_CEILING_Y) change = MAX_CEILING_Y - lastCeilingMeshY;
      float newFloor = lastFloorMeshY + change, newCeiling = lastCeilingMeshY + change;
      // After a certain amount of time, the terrain resizes itself to be more cramped
      if (difficultyTimer >= DIFFICULTY_INCREMENT_TIME) {
        difficultyTimer -= DIFFICULTY_INCREMENT_TIME;
        // If the terrain is pressed on one boundary only move the other side so it doesn't crash
        if (newFloor == MIN_FLOOR_Y) newCeiling -= 0.10f;
        else if (newCeiling == MAX_CEILING_Y) newFloor += 0.10f;
        else {
          newCeiling -= DIFFICULTY_INCREMENT;
          newFloor += DIFFICULTY_INCREMENT;
        }
      }
      // Add a new mesh to the end
      floor.Enqueue(CreateTerrain(-10, -10, lastFloorMeshY, newFloor));
      ceiling.Enqueue(CreateTerrain(lastCeilingMeshY, newCeiling, 10, 10));
      // This must follow both CreateTerrain calls, because CreateMesh reads lastMeshX as the
      // segment's left edge.
      lastMeshX += MESH_WIDTH;
      // The difficulty slightly influences the position of the next mesh
      // Also the center increases in independently of the difficulty to keep the spaceship from going outside the borders immediately when some
      // weird difficulty decrements happen to put the ship and the "center" outside the borders.
      center += change;
      // The next segment starts where this one ends, narrowed or not, so the two meet.
      lastFloorMeshY = newFloor;
      lastCeilingMeshY = newCeiling;
    }
    // Removes at most one segment per step. Floor and ceiling are always dequeued together, so the
    // two queues stay the same length.
    if (firstMeshX < camera.transform.position.x - 13) {
      firstMeshX += MESH_WIDTH;
      DestroyTerrain(floor.Dequeue());
      DestroyTerrain(ceiling.Dequeue());
    }
  }
  // The mesh, material and texture made here outlive their object unless destroyed with it
  void DestroyTerrain(GameObject plane) {
    Material material = plane.GetComponent<MeshRenderer>().material;
    Destroy(material.mainTexture);
    Destroy(material);
    Destroy(plane.GetComponent<MeshFilter>().mesh);
    Destroy(plane);
  }
  // Return the mesh
  GameObject CreateTerrain(float blY, float brY, float tlY, float trY) {
    GameObject plane = new GameObject("Plane"+terrainPieces);
    // Layer 8 is the one the ship's trigger checks to end the game.
    plane.layer = 8;
    MeshFilter meshFilter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
    meshFilter.mesh = CreateMesh(blY, brY, tlY, trY);
    MeshRenderer renderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    renderer.material.shader = Shader.Find ("Particles/Additive");
    Texture2D texture = new Texture2D (1, 1);
    texture.SetPixel (0,0,Color.green);
    texture.Apply ();
    renderer.material.mainTexture = texture;
    renderer.material.color = Color.blue;
    terrainPieces++;
    // Create a collider for this mesh
    List<Vector2> points = new List<Vector2>();
    // Create a new polygon with the correct points every time.
    var polygon = plane.AddComponent<PolygonCollider2D>();
    // The vertex order is bottom-left, bottom-right, top-right, top-left, so the points run around
    // the quad's outline and form a valid polygon.
    foreach (Vector3 t in meshFilter.mesh.vertices) {
      points.Add(new Vector2(t.x, t.y));
    }
    polygon.points = points.ToArray();
    // Set as a trigger so touching a wall raises OnTriggerEnter2D instead of pushing the ship.
    polygon.isTrigger = true;
    return plane;
  }
  // Returns a plane mesh which fits against the last
  Mesh CreateMesh(float blY, float brY, float tlY, float trY) {
    Mesh mesh = new Mesh();
    mesh.name = "ScriptedMesh" + terrainPieces;
    mesh.vertices = new Vector3[] {
      new Vector3(lastMeshX, blY, 0.01f),
      new Vector3(lastMeshX + MESH_WIDTH, brY, 0.01f),
      new Vector3(lastMeshX + MESH_WIDTH, trY, 0.01f),
      new Vector3(lastMeshX, tlY, 0.01f)
    };
    mesh.uv = new Vector2[] {
     new Vector2(0, 0),
     new Vector2(0, 1),
     new Vector2(1, 1),
     new Vector2(1, 0)
    };
    // Two triangles split the quad along the bottom-left to top-right diagonal.
    mesh.triangles = new int[] {0, 1, 2, 0, 2, 3};
    mesh.RecalculateNormals();
    return mesh;
  }
  GameObject InitializeLevel(bool ground) {
    float blY, brY, tlY, trY;
    if (ground) {
      blY = -10;
      brY = -10;
      tlY = -2.5f;
      trY = -2.5f;
    } else {
      blY = 10;
      brY = 10;
      tlY = 2.5f;
      trY = 2.5f;
    }
    GameObject plane = new GameObject("Plane"+terrainPieces);
    plane.layer = 8;
    MeshFilter meshFilter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
    Mesh mesh = new Mesh();
    mesh.name = "ScriptedMesh";
    mesh.vertices = new Vector3[] {
      new Vector3(-12.1f, blY, 0.01f),
      new Vector3(12.1f, brY, 0.01f),
      new Vector3(12.1f, trY, 0.01f),
      new Vector3(-12.1f, tlY, 0.01f)
    };
    mesh.uv = new Vector2[] {
     new Vector2(0, 0),
     new Vector2(0, 1),
     new Vector2(1, 1),
     new Vector2(1, 0)
    };
    mesh.triangles = new int[] {0, 1, 2, 0, 2, 3};
    mesh.RecalculateNormals();
    meshFilter.mesh = mesh;
    MeshRenderer renderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
    renderer.material.shader = Shader.Find ("Particles/Additive");
    Texture2D texture = new Texture2D (1, 1);
    texture.SetPixel (0,0,Color.green);
    texture.Apply ();
    renderer.material.mainTexture = texture;
    renderer.material.color = Color.blue;
    terrainPieces++;
    // Create a collider for this mesh
    List<Vector2> points = new List<Vector2>();
    // Create a new polygon with the correct points every time.
    var polygon = plane.AddComponent<PolygonCollider2D>();
    foreach (Vector3 t in meshFilter.mesh.vertices) {
      points.Add(new Vector2(t.x, t.y));
    }
    polygon.points = points.ToArray();
    polygon.isTrigger = true;
    return plane;
  }
}
