/*
 * Keeps a fixed pool of background shapes under this object and relaunches them. Awake
 * instantiates maxShapes inactive copies of the prefab, then activates half of them at random
 * points inside the visible area. While enabled, EmitNextShape and the EmitAfterDelay coroutine
 * call each other in a loop: wait a random delay, launch a random number of pooled shapes from the
 * start-position range, then schedule the next batch. Shapes return to the pool by deactivating
 * themselves after they leave the area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackgroundShapeEmitter : MonoBehaviour {

    [SerializeField]
    GameObject shapePrefab;
    [SerializeField] int maxShapes = 20;
    [SerializeField] int minShapesEmitted = 1;
    [SerializeField] int maxShapesEmitted = 3;
    [SerializeField] float minScale;
    [SerializeField] float maxScale;
    [SerializeField] float rotation;
    [SerializeField] float minDelay = 0.5f;
    [SerializeField] float maxDelay = 2.0f;
    [SerializeField] Vector2 minVelocity = Vector2.zero;
    [SerializeField] Vector2 maxVelocity = Vector2.zero;
    [SerializeField] Vector2 minStartPos = Vector2.zero;
    [SerializeField] Vector2 maxStartPos = Vector2.zero;
    [SerializeField] Color[] colors;
    [SerializeField] Color shadowColor = Color.black;
    public bool useTwoColors = true;
    public bool useShadows;

    List<BackgroundShape> shapePool;
    float emitDelay;

    void Awake() {
        InitShapePool();
        PrepopulateShapes();
    }

    void OnEnable() {
        EmitNextShape();
    }

    void OnDisable() {
        StopCoroutine("EmitAfterDelay");
    }

    void InitShapePool() {
        shapePool = new List<BackgroundShape>();
        for (int i = 0; i < maxShapes; i++) {
            GameObject shape = Instantiate(shapePrefab) as GameObject;
            shape.name = "BgShape" + i;
            shape.transform.position = transform.position;
            shape.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
            shape.transform.parent = transform;
            // Shadow colour is applied only here; later, ToggleShadows changes only visibility.
            shape.GetComponent<BackgroundShape>().ShadowColor = shadowColor;
            shape.GetComponent<BackgroundShape>().ShowShadow(useShadows);
            shape.SetActive(false);

            shapePool.Add(shape.GetComponent<BackgroundShape>());
        }
    }

    void PrepopulateShapes() {
        // Half the pool, truncated: 20 gives 10 and 5 gives 2.
        int numShapes = (int) (maxShapes * 0.5f);
        for (int i = 0; i < numShapes; i++) {
            Vector2 startPos = GetRandomPosition();
            // The Vector3 is narrowed to a Vector2, so its z is dropped and StartPosition keeps
            // the shape's own z. The prepopulated flag marks these shapes as already entered, so
            // they are removed as soon as they leave.
            EmitShape(startPos, prepopulated: true);
        }
    }

    Vector3 GetRandomPosition() {
        float x = UnityEngine.Random.Range(-720f, 720f);
        float y = UnityEngine.Random.Range(-540f, 540f);
        float z = shapePrefab.transform.position.z;
        return new Vector3(x, y, z);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.LeftControl)) {
            // Left Control and Space toggle colouring and shadows for every pooled shape, active
            // or not.
            ToggleTwoColors();
        }
        if (Input.GetKeyDown(KeyCode.Space)) {
            ToggleShadows();
        }
    }

    void ToggleShadows() {
        useShadows = !useShadows;
        for (int i = 0; i < shapePool.Count; i++) {
            shapePool[i].ShowShadow(useShadows);
        }
    }

    void ToggleTwoColors() {
        useTwoColors = !useTwoColors;

        for (int i = 0; i < shapePool.Count; i++) {
            // With useTwoColors off, every shape gets colors[0]. The integer Range excludes
            // colors.Length, so any valid index can be picked.
            int colorIndex = useTwoColors ? UnityEngine.Random.Range(0, colors.Length) : 0;
            shapePool[i].Color = colors[colorIndex];
        }
    }

    IEnumerator EmitAfterDelay() {
        float elapsed = 0;
        while (elapsed < emitDelay) {
            yield return null;
            elapsed += Time.deltaTime;
        }
        // The integer overload excludes the upper bound, so the defaults 1 and 3 emit one or two
        // shapes.
        int numShapesToEmit = UnityEngine.Random.Range(minShapesEmitted, maxShapesEmitted);
        for (int i = 0; i < numShapesToEmit; i++) {
            Vector2 startPos = new Vector2(UnityEngine.Random.Range(minStartPos.x, maxStartPos.x), UnityEngine.Random.Range(minStartPos.y, maxStartPos.y));
            EmitShape(startPos);
        }
        EmitNextShape();
    }

    void EmitShape(Vector2 position, bool prepopulated = false) {
        // Takes the first inactive shape. If the whole pool is active, the call emits nothing.
        for (int i = 0; i < shapePool.Count; i++) {
            BackgroundShape shape = shapePool[i];
            if (!shape.gameObject.activeInHierarchy) {
                float scale = UnityEngine.Random.Range(minScale, maxScale);
                int colorIndex = useTwoColors ? UnityEngine.Random.Range(0, colors.Length) : 0;
                Vector2 velocity = new Vector2(UnityEngine.Random.Range(minVelocity.x, maxVelocity.x), UnityEngine.Random.Range(minVelocity.y, maxVelocity.y));

                // Scale is set before activation because its setter recomputes the half-size that
                // the shape's area tests use.
                shape.Scale = new Vector2(scale, scale);
                shape.Velocity = velocity;
                shape.StartPosition = position;
                shape.Color = colors[colorIndex];
                shape.gameObject.SetActive(true);

                if (prepopulated) {
                    shape.ForceOnscreen();
                }

                break;
            }
        }
    }

    void EmitNextShape() {
        emitDelay = UnityEngine.Random.Range(minDelay, maxDelay);
        // Started by name so that OnDisable can stop it with StopCoroutine("EmitAfterDelay").
        StartCoroutine("EmitAfterDelay");
    }
}
