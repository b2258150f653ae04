/*
 * Keeps a list of instances of one prefab, parented under this object, each with an
 * IPoolableObject component. Start fills the pool to poolSize. GetPooledObject returns the first
 * instance whose IsActive is false; if none is free, it creates one when canGrow is set and
 * otherwise returns null. AddObjectToPool adopts an existing object into the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generic script that performs a fixed pooling operation on a given GameObject.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
	[SerializeField] private GameObject pooledObject;
	[SerializeField] private int poolSize;
	[SerializeField] private bool isNetworked;
	public bool canGrow;

	private List<GameObject> pooledObjects;

	// Use this for initialization
	void Start()
	{
		InitPool();
	}

	private void InitPool()
	{
		// Makes pool setup run only once.
		if(pooledObjects != null)
		{
			return;
		}

		pooledObjects = new List<GameObject>(poolSize);

		for (int i = 0; i < poolSize; ++i)
		{
			PoolNewObject();
		}
	}

	/// <summary>
	/// Performs the pooling behavior.
	/// </summary>
	/// <returns>Inactive GameObject from the pool, for use.</returns>
	public GameObject GetPooledObject()
	{
		GameObject go = null;
		// The list exists only after InitPool has run in Start; a call before that finds it null.
		for (int i = 0; i < pooledObjects.Count; ++i)
		{
			IPoolableObject poolable = pooledObjects[i].GetComponent(typeof(IPoolableObject)) as IPoolableObject;

			if (!poolable.IsActive)
			{
				go = pooledObjects[i];
				break;
			}
		}

		if(go == null && canGrow)
		{
			go = PoolNewObject();
		}

		return go;
	}

	private GameObject PoolNewObject()
	{
		GameObject go = null;
		IPoolableObject poolable = null;

		if(isNetworked)
		{
		}
		else
		{
			go = (GameObject)Instantiate(pooledObject);
		}

		go.transform.parent = transform;

		poolable = go.GetComponent(typeof(IPoolableObject)) as IPoolableObject;
		// Set from Count before the Add, so ids run 0, 1, 2 and match list positions.
		poolable.PoolId = pooledObjects.Count;
		// New instances start deactivated, so they are free to hand out immediately.
		poolable.Deactivate();

		pooledObjects.Add(go);

		return go;
	}

	public void AddObjectToPool(GameObject go)
	{
		// Without canGrow the pool is capped at poolSize; with poolSize 10 and 10 objects, the
		// call returns without adding.
		if(!canGrow && pooledObjects.Count >= poolSize)
		{
			return;
		}

		IPoolableObject poolable = go.GetComponent(typeof(IPoolableObject)) as IPoolableObject;
		if(poolable != null)
		{
			if(go != null)
			{
				// An object already in the list is not added twice. Unlike PoolNewObject, this
				// method assigns no PoolId.
				if(!pooledObjects.Contains(go))
				{
					poolable.Deactivate();				
					pooledObjects.Add(go);
					go.transform.parent = transform;
				}
			}
		}
	}
}
