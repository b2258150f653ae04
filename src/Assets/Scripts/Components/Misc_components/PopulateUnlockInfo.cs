/*
 * Fills an unlock panel's icon, name and description from UnlockCriteriaData whenever
 * UnlockManager raises OnUnlock. Child objects are looked up by name once, in Awake. The handler
 * is attached in OnEnable and removed in OnDisable, in both cases only if the manager singleton
 * exists.
 */
using UnityEngine;

public class PopulateUnlockInfo : MonoBehaviour
{
	private tk2dSprite unlockIcon;
	private tk2dSprite iconBackground;
	private tk2dTextMesh unlockName;
	private tk2dTextMesh unlockDescription;

	public PopulateUnlockInfo()
	{
	}

	void Awake()
	{
		unlockIcon = transform.FindChild("UnlockIcon").FindChild("Image").GetComponent<tk2dSprite>();
		iconBackground = transform.FindChild("UnlockIcon").FindChild("Background").GetComponent<tk2dSprite>();
		unlockName = transform.FindChild("UnlockName").GetComponent<tk2dTextMesh>();
		unlockDescription = transform.FindChild("UnlockDescription").GetComponent<tk2dTextMesh>();
	}
	
	void OnEnable()
	{
		if (Singleton<UnlockManager>.Instance != null)
		{
			Singleton<UnlockManager>.Instance.OnUnlock += RefreshInfo;
		}
	}
	
	void OnDisable()
	{
		if (Singleton<UnlockManager>.Instance != null)
		{
			Singleton<UnlockManager>.Instance.OnUnlock -= RefreshInfo;
		}
	}
	
	public void RefreshInfo(UnlockCriteriaData data)
	{
		unlockIcon.SetSprite(data.UnlockIcon);
		unlockName.text = data.UnlockName;
		unlockDescription.text = data.UnlockDescription;
		
		// The background sprite and scale depend on the unlock type. Any other type leaves
		// whatever background was set before. Only the "rule" case also resets the icon's own
		// scale to one.
		switch (data.Type)
		{
		case "menu":
			iconBackground.SetSprite("menuIcon_background");
			iconBackground.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
			break;
		case "rule":
			unlockIcon.transform.localScale = Vector3.one;
			iconBackground.SetSprite("circle");
			iconBackground.transform.localScale = new Vector3(0.525f, 0.525f, 1.0f);
			break;
		case "sector":
			iconBackground.SetSprite("sectorIconBackground");
			iconBackground.transform.localScale = new Vector3(1.75f, 1.75f, 1.0f);
			break;
		}
	}
}
