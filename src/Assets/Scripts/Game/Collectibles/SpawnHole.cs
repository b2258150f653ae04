using UnityEngine;
using System.Collections;

public class SpawnHole : MonoBehaviour
{
    private const string HolePath = "Prefabs/Game/Hole";

    private HoleManager holeManager;

    /// <summary>
    /// holeManager stays null unless a "Game" object exists with a "HolePool" child that holds a
    /// HoleManager.
    /// </summary>
    private void Awake()
    {
        GameObject game = GameObject.Find("Game");
        if (game != null)
        {
            Transform holeObj = game.transform.FindChild("HolePool");
            if (holeObj != null)
            {
                holeManager = holeObj.GetComponent<HoleManager>();
            }
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Spawns a hole at the given object's location.
    /// </summary>
    public void CreateHole(GameObject go)
    {
        Vector2 holeOffset = Vector2.zero;
        Vector2 bulletPos = go.transform.position;
        // holeOffset is zero, so the hole lands exactly at the object's position at the time of
        // the call.
        holeManager.SpawnHole(new Vector2(bulletPos.x + holeOffset.x, bulletPos.y + holeOffset.y));
    }

    public void CreateHoleAfterDelay(GameObject go)
    {
    }

    /// <summary>
    /// Spawns a hole after a short delay.
    /// </summary>
    /// <param name="go">The object at whose location the hole is spawned.</param>
    private IEnumerator QueueHole(GameObject go)
    {
        float elapsed = 0;
        while (elapsed < 0.33f)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        CreateHole(go);
    }
}
