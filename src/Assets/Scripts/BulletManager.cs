/*
 * A bullet pool built from this object's children; every child must carry a Bullet component.
 */
using UnityEngine;

public class BulletManager : MonoBehaviour {

    Bullet[] bullets;

    void Awake() {
        bullets = new Bullet[transform.childCount];
        for (int i = 0; i < transform.childCount; i++) {
            bullets[i] = transform.GetChild(i).GetComponent<Bullet>();
        }
    }

    /// <summary>
    /// Returns the first inactive bullet after activating it with its BulletCollision collider
    /// switched off, or null when every bullet is in use.
    /// </summary>
    public GameObject GetAvailableBullet() {
        for (int i = 0; i < bullets.Length; i++) {
            Bullet b = bullets[i];
            if (!b.gameObject.activeInHierarchy) {
                b.gameObject.SetActive(true);
                b.GetComponentInChildren<BulletCollision>().GetComponent<Collider2D>().enabled = false;
                return b.gameObject;
            }
        }
        return null;
    }
}
