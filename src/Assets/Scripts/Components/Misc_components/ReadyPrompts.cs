/*
 * Controls a set of prompt objects, one per child of this transform, addressed by child index.
 * Showing a prompt activates it and starts its Transition entry if it has one. Hiding plays the
 * exit transition when the prompt is on screen and deactivates the prompt when that finishes;
 * otherwise it deactivates the prompt at once. OnEnable shows prompt 0 and hides prompt 1.
 */
using UnityEngine;

public class ReadyPrompts : MonoBehaviour 
{
	private GameObject[] prompts;
	
	public ReadyPrompts()
	{
	}
	
	void Awake()
	{
		prompts = new GameObject[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			prompts[i] = transform.GetChild(i).gameObject;
		}
	}
	
	void OnEnable()
	{
		ShowPrompt(0);
		HidePrompt(1);
	}
	
	public void ChangePromptText(int promptId, string text)
	{
		// Kind of an ugly but OK way to change the text.  Only the first tk2dTextMesh child is modified.
		tk2dTextMesh textMesh = prompts[promptId].transform.GetComponentInChildren<tk2dTextMesh>();
		textMesh.text = text;
	}
	
	public void HidePrompt(int promptId)
	{
		Transition t = prompts[promptId].GetComponent<Transition>();
		if (t != null)
		{
			if (t.IsOnScreen)
			{
				t.StartExit();
				// The completion handler receives only the Transition, so HideAfterTransition
				// matches it against each prompt to find which one to deactivate.
				t.OnComplete += HideAfterTransition;
			}
			else
			{
				prompts[promptId].SetActive(false);
			}
		}
		else
		{
			prompts[promptId].SetActive(false);
		}
	}
	
	private void HideAfterTransition(Transition t)
	{
		t.OnComplete -= HideAfterTransition;
		for (int i = 0; i < prompts.Length; ++i)
		{
			if (prompts[i].GetComponent<Transition>() == t)
			{
				prompts[i].SetActive(false);
				break;
			}
		}
	}
	
	public void ShowPrompt(int promptId)
	{
		// Skips the call if Awake has not filled the array yet; an out-of-range id still throws
		// IndexOutOfRangeException.
		if (prompts != null)
		{
			prompts[promptId].SetActive(true);
			Transition t = prompts[promptId].GetComponent<Transition>();
			if (t != null)
			{
				t.StartEnter();
			}
		}
	}
	
	public void OffsetPrompt(int promptId, float yOffset)
	{
		if (prompts != null)
		{
			// Adds to the current local position, so repeated calls accumulate.
			prompts[promptId].transform.localPosition += new Vector3(0.0f, yOffset, 0.0f);
		}
	}
}
