/*
 * Lays clone eggs from a fixed pool each time this ship shoots. Start instantiates maxClones
 * clones, gives each this ship as its player and the shared bullet pool, and parks them inactive
 * under CloneContainer. OnShoot and OnSyncMasterShoot both call LayCloneEgg, which takes the first
 * inactive clone and launches it. When every clone is active, a shot lays no egg.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropPlayerClones : MonoBehaviour
{
	private List<GameObject> clonePool;
	
	[SerializeField]
	private GameObject playerClone;
	
	private GameObject cloneContainer;
	
	private PlayerThrust thrustScript;
	
	[SerializeField]
	private ObjectPooler cloneBulletPool;
	
	[SerializeField]
	private int maxClones = 20;
	
	[SerializeField]
	private float eggOffset = 50f;
	
	void Awake()
	{
		cloneContainer = GameObject.Find("CloneContainer");
		thrustScript = GetComponent<PlayerThrust>();
	}
	
	void Start()
	{
		InitClonePool();
	}
	
	void InitClonePool()
	{
		// make list
		clonePool = new List<GameObject>();

		for (int i = 0; i < maxClones; ++i)
		{
			// make/change obj
			GameObject cloneObj = (GameObject) Instantiate(playerClone);
			PlayerClone clone = cloneObj.GetComponent<PlayerClone>();
			clone.Player = gameObject;
			cloneObj.name = "PlayerClone";
			clone.BulletPool = cloneBulletPool;
			
			// deactivate and contain
			cloneObj.SetActive(false);
			cloneObj.transform.parent = cloneContainer.transform;
			
			// add to pool
			clonePool.Add(cloneObj);
		}
	}
	
	void OnEnable()
	{
		GetComponent<ShootBullet>().OnShoot += LayCloneEgg;
		GetComponent<ShootBullet>().OnSyncMasterShoot += LayCloneEgg;
	}
	
	void OnDisable()
	{
		GetComponent<ShootBullet>().OnShoot -= LayCloneEgg;
		GetComponent<ShootBullet>().OnSyncMasterShoot -= LayCloneEgg;
	}
	
	void LayCloneEgg()
	{
		GameObject cloneEgg = GetPooledClone();
		
		if (cloneEgg != null)
		{
			PlayerClone script = cloneEgg.GetComponent<PlayerClone>();
			
			float mod = 1f;
		
			// Normally the egg appears eggOffset behind the ship and is launched with mod 1; under
			// reverse thrust it appears ahead, and mod -1 flips the launch. Example: with the
			// default 50, a ship at the origin facing up places a normal egg at (0,-50).
			if (thrustScript.ReverseThrust)
			{
				cloneEgg.transform.position = transform.position + (transform.up * eggOffset);
				mod = -1f;
			}
			else
			{
				cloneEgg.transform.position = transform.position - (transform.up * eggOffset);
			}
			
			cloneEgg.transform.rotation = transform.rotation;
			
			// init pos and launch
			cloneEgg.SetActive(true);
			script.Launch(mod);
		}
	}
	
	GameObject GetPooledClone()
	{
		for(int i = 0; i < maxClones; ++i)
		{
			if(!clonePool[i].activeInHierarchy)
			{
				return clonePool[i];
			}
		}
		return null;
	}
}
