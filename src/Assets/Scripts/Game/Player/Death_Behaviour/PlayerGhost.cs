/*
 * Turns the player into a ghost between lives and back again. Show tints the sprite with
 * ghostColor, moves the parent to the origin, zeroes x and y scale and enables ScaleTo, then
 * re-enables input with shooting off and reloads the rule set before raising OnGhostAppearance.
 * Revive restores the start color and re-enables the parent's collider, shooting and active rules.
 * FakeRevival only clears the active flag. Both raise OnRevival, and IsActive reports whether Show
 * ran more recently than either of them.
 */
using UnityEngine;

public class PlayerGhost : MonoBehaviour
{
    [SerializeField]
    private Color ghostColor = Color.white;
    private Color startColor = Color.white;

    private Color iconStartColor = Color.white;
    
    private tk2dSprite sprite;
    private GameObject icon;
    private ScaleTo scaleScript;
    private Transform spawnPoint;
    private PlayerInput playerInput;
    private ManagePlayerRules playerRules;

    private bool isActive = false;

    #region events
    public delegate void GhostAction(PlayerGhost g);

    public GhostAction OnGhostAppearance;
    public GhostAction OnRevival;

    #endregion

    private void Awake()
    {
        sprite = GetComponent<tk2dSprite>();
        scaleScript = GetComponent<ScaleTo>();
        spawnPoint = GetComponent<PlayerData>().SpawnPoint;
        // Awake needs a child named Icon with an IconLight descendant holding a tk2dSprite; if
        // either is missing, these lookups throw.
        icon = transform.FindChild("Icon").gameObject;
        
        // The icon light's color at load is kept, so every Show restores it whatever it was
        // changed to in between.
        iconStartColor = icon.transform.Find("IconLight").GetComponentInChildren<tk2dSprite>().color;
        playerInput = GetComponent<PlayerInput>();
        playerRules = GetComponent<ManagePlayerRules>();


        startColor = GetComponent<tk2dSprite>().color;
    }

    //Show the player as a ghost
    public void Show()
    {
        icon.SetActive(true);
        icon.transform.Find("IconLight").GetComponentInChildren<tk2dSprite>().color = iconStartColor;
        sprite.color = ghostColor;

        GetComponent<Renderer>().enabled = true;

        ResetTransform();
        ConfigGhostComponents();

        scaleScript.enabled = true;
        
        isActive = true;
        
        if(OnGhostAppearance != null) OnGhostAppearance(this);
    }

    

    /// <summary>
    /// resets the parent's transform to zero
    /// </summary>
    private void ResetTransform()
    {
        transform.parent.position = Vector3.zero;
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);

        transform.parent.rotation = new Quaternion();

        // x and y scale start at zero while z takes the parent's z scale; Show enables ScaleTo
        // right after this.
        transform.localScale = new Vector3(0, 0, transform.parent.localScale.z); 
    }

    

    private void ConfigGhostComponents()
    {
        //Enable the PlayerInput immediately but don't let the player fire
        playerInput.enabled = true;
        playerInput.ShootingEnabled = false;

        //Load new rule set
        playerRules.Reset();
    }

    
    //Change color, reactivate components
    public void Revive()
    {
        // Only the parent's z changes, to -8.5; x and y stay wherever the ghost moved to.
        transform.parent.position = new Vector3(transform.parent.position.x, transform.parent.position.y, -8.5f);
        ConfigRevivedComponents();
        sprite.color = startColor;
        
        isActive = false;

        if(OnRevival != null) OnRevival(this);
    }

    /// <summary>
    /// Clears the ghost state and raises OnRevival without restoring the color, collider, shooting
    /// or rules.
    /// </summary>
    public void FakeRevival()
    {
        isActive = false;

        if (OnRevival != null) OnRevival(this);
    }

    private void ConfigRevivedComponents()
    {
        GetComponentInParent<PolygonCollider2D>().enabled = true;
        playerInput.ShootingEnabled = true;
        playerRules.EnableActiveRules();
    }

    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }
}
