/*
 * Marks this panel's fave slot as empty or filled. It refreshes on enable and whenever the saves
 * menu stores a fave or the faves menu erases one.
 */
using UnityEngine;

public class FaveSlotIcon : MonoBehaviour
{
	[SerializeField] private SavesMenu savesMenu;
	[SerializeField] private FavesMenu favesMenu;

	private tk2dSprite emptyIndicator;
	private tk2dTextMesh text;
	private PanelData panelData;

	private void Awake()
	{
		Transform emptyTransform = transform.FindChild("EmptyIndicator");
		if (emptyTransform != null) emptyIndicator = emptyTransform.GetComponent<tk2dSprite>();

		Transform textTransform = transform.FindChild("Text");
		if (textTransform != null) text = textTransform.GetComponent<tk2dTextMesh>();

		panelData = GetComponentInParent<PanelData>();
	}

	private void OnEnable()
	{
		Refresh();
		if (savesMenu != null) savesMenu.OnFaveSaved += Refresh;
		if (favesMenu != null) favesMenu.OnFaveErase += Refresh;
	}

	private void OnDisable()
	{
		if (savesMenu != null) savesMenu.OnFaveSaved -= Refresh;
		if (favesMenu != null) favesMenu.OnFaveErase -= Refresh;
	}

	private void Refresh()
	{
		// An empty slot shows the indicator with white text. A filled slot hides the indicator and
		// tints the text with the indicator's colour. Both children found in Awake must exist
		// before this runs.
		if (Singleton<RuleManager>.Instance.IsFaveSlotEmpty(panelData.panelIndex))
		{
			text.color = Color.white;
			emptyIndicator.gameObject.SetActive(true);
		}
		else
		{
			text.color = emptyIndicator.color;
			emptyIndicator.gameObject.SetActive(false);
		}
	}
}
