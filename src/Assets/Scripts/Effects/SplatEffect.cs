/*
 * Fires a burst of pooled dot objects from a point, giving each a random sideways velocity, size
 * and lifetime. Start reads the player id before calling InitDots so the pool can be tinted.
 * InitDots fills the pool once, inactive. StartSplatEffect then takes inactive dots from the pool,
 * positions and configures them, and activates them.
 */
using UnityEngine;

public class SplatEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject splatDot;
    [SerializeField]
    private int minDots = 6;
    [SerializeField]
    private int maxDots = 9;
    [SerializeField]
    private float minSpeed = 100;
    [SerializeField]
    private float maxSpeed = 150;
    [SerializeField]
    private float minScale;
    [SerializeField]
    private float maxScale = 1f;
    [SerializeField]
    private float minLifetime;
    [SerializeField]
    private float maxLifetime = 1f;
    [SerializeField]
    private float minLifetimeDelay = 0.04f;
    [SerializeField]
    private float maxLifetimeDelay = 0.16f;

    private Transform splatDotContainer;

    private GameObject[] splatDots = null;

    private int playerId = -1;

    private void Awake()
    {
        GameObject container = GameObject.Find("SplatDotContainer");

        if (container != null)
        {
            splatDotContainer = container.transform;
        }
    }

    private void Start()
    {
        PlayerData player = GetComponent<PlayerData>();

        if (player != null)
        {
            playerId = player.PlayerID;
        }

        InitDots();
    }

    private void InitDots()
    {
        // The pool holds eight full bursts, which is 72 dots with maxDots 9.
        splatDots = new GameObject[maxDots * 8];

        for (int i = 0; i < splatDots.Length; i += 1)
        {
            GameObject splatDotInst = (GameObject)Instantiate(splatDot);
            SplatDot splatDotScript = splatDotInst.GetComponent<SplatDot>();

            // Dots are tinted only when a PlayerData component on this object supplied an id.
            if (playerId != -1)
            {
                splatDotScript.SpriteColor = C.PlayerSecondaryColors[playerId];
            }

            // If Awake found no object named SplatDotContainer, splatDotContainer is null and the
            // dots stay at the scene root.
            splatDotInst.transform.parent = splatDotContainer;
            splatDotInst.SetActive(false);
            splatDots[i] = splatDotInst;
        }
    }

    public void StartSplatEffect(Vector2 startPosition)
    {
        // The int overload of Random.Range excludes its maximum, so the defaults give 6 to 8 dots.
        int numDots = Random.Range(minDots, maxDots);
        float lifetime = Random.Range(minLifetime, maxLifetime);

        for (int i = 0; i < numDots; i += 1)
        {
            GameObject dotObj = GetFreeDot();
            SplatDot dotScript = dotObj.GetComponent<SplatDot>();

            // Only x and y are moved; each dot keeps its own z.
            dotObj.transform.position = new Vector3(
                startPosition.x, startPosition.y, dotObj.transform.position.z
            );
            dotObj.transform.localScale = GenerateDotScale();
            dotScript.Velocity = GenerateDotVelocity();
            dotScript.Lifetime = lifetime;
            // With the default delays, each following dot lives 0.04 to 0.16 seconds longer than
            // the one before it.
            lifetime += Random.Range(minLifetimeDelay, maxLifetimeDelay);
            dotObj.SetActive(true);
            dotScript.Activate();
        }
    }

    private Vector3 GenerateDotScale()
    {
        float scale = Random.Range(minScale, maxScale);

        return new Vector3(scale, scale, 1f);
    }

    private Vector2 GenerateDotVelocity()
    {
        float magnitude = Random.Range(minSpeed, maxSpeed);
        // The up vector is rotated by 22.5 to 157.5 degrees, so dots fly sideways, anywhere from
        // slightly off straight up to slightly off straight down.
        float angle = Random.Range(22.5f, 157.5f);

        int upper = 100;
        int lower = 1;
        // randNum lies in 1 to 99, and values up to 50 give a positive, counterclockwise angle.
        // For example, a 90 degree angle turns (0, magnitude) into (-magnitude, 0), which points
        // left.
        int randNum = Random.Range(lower, upper);
        bool left = (randNum <= upper / 2);

        int direction = left ? 1 : -1;

        Vector2 velocity = new Vector2(0, magnitude);
        Vector2 dir = Quaternion.Euler(0, 0, angle * direction) * velocity;

        return dir;
    }

    private GameObject GetFreeDot()
    {
        GameObject freeDot = null;

        // The scan keeps the last inactive dot it finds in the array.
        for (int i = 0; i < splatDots.Length; i += 1)
        {
            if (!splatDots[i].activeInHierarchy)
            {
                freeDot = splatDots[i];
            }
        }

        return freeDot;
    }
}
