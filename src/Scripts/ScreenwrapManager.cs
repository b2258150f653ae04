/*
 * Pools copies of the four players so that a ship touching a portal can also appear on the far
 * side as a separate object. Awake fills one pool per player, with the scene original in slot 0
 * and inactive clones after it. Each portal hit then activates the first inactive entry of the
 * matching pool at the hit object's position plus the portal's offset. It also copies the object's
 * rotation, behaviour scale, visibility, input state and shield visibility.
 */
using UnityEngine;

public class ScreenwrapManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] players;
    private GameObject[] player0Instances;
    private GameObject[] player1Instances;
    private GameObject[] player2Instances;
    private GameObject[] player3Instances;
    /// <summary>
    /// Indexed like players, so the index of a name match in players selects the pool.
    /// </summary>
    private GameObject[][] playerInstances;
    [SerializeField]
    private int numPlayerInstances = 4;
    [SerializeField]
    private ScreenwrapPortal[] portals;
    private void Awake()
    {
        InitPlayerInstances(ref player0Instances, players[0]);
        InitPlayerInstances(ref player1Instances, players[1]);
        InitPlayerInstances(ref player2Instances, players[2]);
        InitPlayerInstances(ref player3Instances, players[3]);
        playerInstances = new GameObject[][]
        {
            player0Instances,
            player1Instances,
            player2Instances,
            player3Instances,
        };
    }
    private void OnEnable()
    {
        for (int i = 0; i < portals.Length; i++)
        {
            portals[i].OnPortalHit += ActivateNextPlayerInstance;
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < portals.Length; i++)
        {
            portals[i].OnPortalHit -= ActivateNextPlayerInstance;
        }
    }
    /// <summary>
    /// Clones are renamed to the original's name, replacing the suffix Instantiate adds, so the
    /// name lookup in ActivateNextPlayerInstance still finds the pool when a clone hits a portal.
    /// With numPlayerInstances at 4, each pool holds the original and three inactive clones.
    /// </summary>
    private void InitPlayerInstances(ref GameObject[] playerInstances, GameObject originalInstance)
    {
        playerInstances = new GameObject[numPlayerInstances];
        playerInstances[0] = originalInstance;
        for (int i = 1; i < numPlayerInstances; i++)
        {
            playerInstances[i] = (GameObject)GameObject.Instantiate(originalInstance);
            playerInstances[i].name = originalInstance.name;
            playerInstances[i].SetActive(false);
        }
    }
    /// <summary>
    /// Child 0 of both objects is taken as the behaviour object holding renderer, input, shield and
    /// rules. If no player name matches, or every instance in the pool is already active, nothing
    /// is activated.
    /// </summary>
    private void ActivateNextPlayerInstance(GameObject go, Vector2 offset)
    {
        GameObject[] instances = null;
        Transform goBehavior = go.transform.GetChild(0);
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].name == go.name)
            {
                instances = playerInstances[i];
                break;
            }
        }
        if (instances != null)
        {
            for (int i = 0; i < instances.Length; i++)
            {
                GameObject instance = instances[i];
                if (!instance.activeInHierarchy)
                {
                    Transform instanceBehavior = instance.transform.GetChild(0);
                    // The instance is activated before its transform and components are set, and
                    // its rules are enabled last.
                    instance.SetActive(true);
                    instance.transform.position = go.transform.position + (Vector3)offset;
                    instance.transform.rotation = go.transform.rotation;
                    instanceBehavior.localScale = goBehavior.localScale;
                    instanceBehavior.GetComponent<MeshRenderer>().enabled = goBehavior.GetComponent<MeshRenderer>().enabled;
                    instanceBehavior.GetComponent<PlayerInput>().enabled = goBehavior.GetComponent<PlayerInput>().enabled;
                    instanceBehavior.FindChild("Shield").GetComponent<MeshRenderer>().enabled = goBehavior.FindChild("Shield").GetComponent<MeshRenderer>().enabled;
                    instanceBehavior.GetComponent<ManagePlayerRules>().EnableActiveRules();
                    break;
                }
            }
        }
    }
}
