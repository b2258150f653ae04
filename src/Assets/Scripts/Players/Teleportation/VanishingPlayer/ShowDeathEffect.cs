/*
 * Loads an explosion prefab from Resources by path and spawns a copy at this object's position
 * when asked. Setting ExplosionPath reloads the prefab, and if the path loads nothing,
 * TriggerExplosion does nothing.
 */
using UnityEngine;

public class ShowDeathEffect : MonoBehaviour {
	[SerializeField]
	private string explosionPrefabPath = "Prefabs/<PrefabName>";
	private GameObject explosion;

	private void Awake() {
		this.RefreshExplosion();
	}

	private void RefreshExplosion() {
		this.explosion = Resources.Load(this.explosionPrefabPath) as GameObject;
	}

	public void TriggerExplosion() {
		if(this.explosion != null) {
			GameObject explosionObj = Instantiate(this.explosion) as GameObject;
			explosionObj.transform.position = this.transform.position;
		}
	}

	public string ExplosionPath {
		get { return this.explosionPrefabPath; }
		set {
			this.explosionPrefabPath = value;
			this.RefreshExplosion();
		}
	}
}
