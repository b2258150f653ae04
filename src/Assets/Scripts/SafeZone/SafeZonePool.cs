/*
 * Builds maxSafeZones inactive copies of the safeZone prefab under this object at Start and hands
 * out the first inactive one on request. An instance counts as free while it is inactive in the
 * hierarchy, so it stays taken from the moment SafeZone.Spawn activates it until something
 * deactivates it again.
 */
using UnityEngine;
using System.Collections;

public class SafeZonePool : MonoBehaviour {

	//----------------
	//     Fields
	//----------------

	//Member fields
	private GameObject[] safeZones;

	//Editor fields
	[SerializeField]
	private GameObject safeZone;
	[SerializeField]
	private int maxSafeZones = 100;



	//----------------
	//    Methods
	//----------------

	void Start()
	{
		this.InitSafeZones();
	}

	private void InitSafeZones()
	{
		this.safeZones = new GameObject[this.maxSafeZones];

		for(int i = 0; i < this.maxSafeZones; i++)
		{
			GameObject go = (GameObject) Instantiate(this.safeZone);
			go.name = "SafeZone" + i;
			//Avoid awake lifecycle event on instantiation by setting scale to zero later.
			go.transform.GetChild(0).localScale = new Vector3(0.0f, 0.0f, 1.0f);  
			go.transform.parent = this.transform;
			go.SetActive(false);
			this.safeZones[i] = go;
		}
	}

	public SafeZone GetFreeSafeZone()
	{
		SafeZone result = null;

		for(int i = 0; i < this.maxSafeZones; i++)
		{
			// Scans from index 0 upward; if every instance is active the loop ends with result
			// still null, which callers must check.
			if(!this.safeZones[i].activeInHierarchy)
			{
				result = this.safeZones[i].GetComponent<SafeZone>();
				break;
			}
		}

		return result;
	}

	private IEnumerator TestSafeZoneSpawn() {
		float waitingTime = 1.66f;
		
		float elapsed = 0.0f;
		while(elapsed < waitingTime) {
			yield return null;	
			elapsed += Time.deltaTime;
		}

		SafeZone testSafeZone = this.GetFreeSafeZone();
		testSafeZone.gameObject.SetActive(true);
		testSafeZone.Spawn();
	}
}
