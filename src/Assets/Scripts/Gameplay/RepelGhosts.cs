using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Pushes other players' ghosts away while they are within minDistance. A ghost is tracked only
/// between its appearance and its revival events.
/// </summary>
public class RepelGhosts : MonoBehaviour {
    [SerializeField]
    protected float minDistance = 200;
    [SerializeField]
    protected float repelPower = 10000;
    [SerializeField]
    protected float maxRepel = 2000;
    private PlayerGhost[] ghosts;
    private PlayerGhost localGhost;

    protected List<PlayerGhost> activeGhosts;

    protected void Awake(){
        localGhost = GetComponent<PlayerGhost>();

        // The ghost list is built once here, so ghosts created later are never subscribed to.
        PopulateGhostArray();

        activeGhosts = new List<PlayerGhost>();
    }

    void PopulateGhostArray(){
        if(localGhost != null){
            PlayerGhost[] pgs = FindObjectsOfType<PlayerGhost>();
            // The array is one shorter than the scene count, which relies on localGhost being
            // among the found objects.
            ghosts = new PlayerGhost[pgs.Length - 1];
            int j = 0;
            for(int i = 0; i < pgs.Length; i++){
                if(pgs[i] == localGhost){
                    continue;
                }else{
                    ghosts[j++] = pgs[i];
                }
            }
        }else{
            ghosts = FindObjectsOfType<PlayerGhost>();
        }
    }

    void OnEnable(){
        if(ghosts != null){
            for(int i = 0; i < ghosts.Length; i++){
                if(ghosts[i] != null){
                    ghosts[i].OnGhostAppearance += TrackGhost;
                    ghosts[i].OnRevival += ForgetGhost;
                }
            }
        }
    }

    void OnDisable(){
        if(ghosts != null){
            for(int i = 0; i < ghosts.Length; i++){
                if(ghosts[i] != null){
                    ghosts[i].OnGhostAppearance -= TrackGhost;
                    ghosts[i].OnRevival -= ForgetGhost;
                }
            }
        }
    }

    void TrackGhost(PlayerGhost ghost){
        if(ghost == localGhost){
            return;
        }

        // Duplicates are not checked. A ghost added twice before reviving is listed twice, and
        // each ForgetGhost call removes only one entry.
        activeGhosts.Add(ghost);

    }

    void ForgetGhost(PlayerGhost ghost){
        activeGhosts.Remove(ghost);
    }

    // This function pushes away active ghosts that come near this object
    //----------------------------
    void Update () {

        if(activeGhosts.Count == 0){
            return;
        }

        for(int i = 0; i < activeGhosts.Count; i++){
            PlayerGhost ghost = activeGhosts[i];
            Vector3 source = transform.position;
            Vector3 target = ghost.transform.position;
            //NOTE: This check is to avoid a bizarre, but still-occuring "division by zero" 
            //cases where the player and ghost are on teop of eachother.
            if(source == target){
                // Moving the two points 30 units apart on x keeps delta non-zero, which pushes the
                // ghost along +x and keeps Repel's division by distance defined.
                source = source + new Vector3(-15, 0, 0);
                target = target + new Vector3(15, 0, 0);
            }
            
            Vector3 delta = target - source; //vector to handle direction and power

            float dist = delta.magnitude; //distance to target            
            
            //and now, consider the repel.
            if(Mathf.Abs(dist) <= minDistance){                
                Repel(ghost, delta);
            }
        }
	}   

    //Repel by Range Only (no angle checks);
    //----------------------------
    protected virtual void Repel(PlayerGhost ghost, Vector3 delta)
    {
                       
        float dist = delta.magnitude;

        // Force falls off as 1/distance. With repelPower 10000, a ghost 50 away gets 200, and one
        // 4 away gets 2500 before the clamp to maxRepel 2000.
        float mag = repelPower / dist;

        //So this calculation isn't how the math turns out, but it is a playable approximation.
        //Why? Because this is actually how the formula turned out for our first playtester
        //And I don't have the heart to change it. (And didn't discover the fantastical effects until later)
        float angle = Mathf.Atan2(delta.y, delta.x);
        // Cos and sin of the angle rebuild delta's x/y direction scaled to mag. Delta's z is
        // dropped.
        Vector2 force = new Vector2(mag * Mathf.Cos(angle), mag * Mathf.Sin(angle));

        //clamp, if necessary
        if (force.magnitude > maxRepel) {
            force = force.normalized * maxRepel;
        }
        
        PlayerThrust pt = ghost.GetComponent<PlayerThrust>();       
        // Every tracked ghost needs a PlayerThrust on the same object.
        pt.AddOtherForce(force);
    }
}
