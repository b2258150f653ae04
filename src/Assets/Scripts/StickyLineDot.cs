using UnityEngine;
using System.Collections.Generic;

// One dot of a sticky line (laid by CreatePointInStickyLine). Its trigger colliders are tagged "StickyLine";
// ships and bullets inside it are slowed down and listen for OnDisconnect to know when it goes away.
public class StickyLineDot : MonoBehaviour
{
	private const string StickyLineTag = "StickyLine";
	private const string NoTag = "Untagged";

	public delegate void StickyLineDotAction(StickyLineDot dot);
	public event StickyLineDotAction OnDisconnect;

	private List<GameObject> stickyParts = new List<GameObject>();
	private bool isConnected;

	private void Awake()
	{
		Transform[] parts = GetComponentsInChildren<Transform>();
		for(int i = 0; i < parts.Length; i++)
		{
			if(parts[i].CompareTag(StickyLineTag))
			{
				stickyParts.Add(parts[i].gameObject);
			}
		}
	}

	public void Connect(Vector2 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		SetTag(StickyLineTag);
		gameObject.SetActive(true);
		isConnected = true;
	}

	public void Disconnect()
	{
		if(!isConnected)
		{
			return;
		}
		isConnected = false;

		// Whoever is inside is told here and stops being stuck; untag first so that the trigger exit
		// caused by the dot going away is not taken for a second exit.
		SetTag(NoTag);

		if(OnDisconnect != null)
		{
			OnDisconnect(this);
			OnDisconnect = null;
		}

		gameObject.SetActive(false);
	}

	public bool IsConnected
	{
		get { return isConnected; }
	}

	private void SetTag(string newTag)
	{
		for(int i = 0; i < stickyParts.Count; i++)
		{
			stickyParts[i].tag = newTag;
		}
	}
}
