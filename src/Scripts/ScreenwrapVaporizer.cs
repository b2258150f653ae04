/*
 * Deactivates any Player-tagged object whose collider enters this trigger.
 */
using UnityEngine;

public class ScreenwrapVaporizer : MonoBehaviour
{
    public void OnTriggerEnter2D(Collider2D c)
    {
        if (c.CompareTag("Player"))
        {
            c.gameObject.SetActive(false);
        }
    }
}
