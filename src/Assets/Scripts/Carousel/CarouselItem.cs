/*
 * CarouselItemRef holds the text, sprite names and animation names for one carousel entry, plus a
 * selected flag. CarouselItem is the on-screen object that displays one such entry. RefreshItem
 * copies a ref's fields into the child Text mesh and into the BackgroundSprite and
 * ForegroundSprite layers under the Image child; empty names leave the current content as it is.
 * The item can also be slid by an offset through its Move component, faded through the Alpha
 * setter and toggled between selected and not.
 */
using UnityEngine;

public class CarouselItemRef
{
	public string text = "";
	public string backgroundSprite = "";
	public string backgroundAnimation = "";
	public string foregroundSprite = "";
	public string foregroundAnimation = "";
	/// <summary>
	/// Carousels flip this when the entry is chosen. Several item objects showing the same ref see
	/// the same flag.
	/// </summary>
	public bool isSelected = false;
}

public class CarouselItem : MonoBehaviour
{
	public int Index { get; set; }
	
	protected GameObject text;
	protected GameObject image;
	
	private Move moveScript;
	private CarouselItemRef currentItemRef;
	
	private bool isSelected = false;
	
	protected virtual void Awake()
	{
		// Either child may be missing, in which case the text or image helpers return early.
		text = Find("Text");
		image = Find("Image");
		moveScript = GetComponent<Move>();
	}
	
	private GameObject Find(string name)
	{
		Transform t = transform.Find(name);
		if(t != null)
		{
			return t.gameObject;
		}
		
		return null;
	}
	
	public string Text
	{
		set
		{
			RefreshText(value);
		}
		get
		{
			return text.GetComponent<tk2dTextMesh>().text;
		}
	}
	
	public float TextScale
	{
		set
		{
			text.transform.localScale = new Vector3(value, value, text.transform.localScale.z);
		}
	}
	
	protected virtual void RefreshText(string str)
	{
		// Empty strings are ignored, so an entry with no text keeps whatever the mesh showed
		// before.
		if(text == null || str == string.Empty)
		{
			return;
		}
		
		tk2dTextMesh textMesh = text.GetComponent<tk2dTextMesh>();
		if(textMesh)
		{
			textMesh.text = str;
		}
	}
	
	private string BackgroundSprite
	{
		set
		{
			RefreshSprite("BackgroundSprite", value);
		}
	}
	
	private string BackgroundAnimation
	{
		set
		{
			RefreshAnimation("BackgroundSprite", value);
		}
	}
	
	private string ForegroundSprite
	{
		set
		{
			RefreshSprite("ForegroundSprite", value);
		}
	}
	
	private string ForegroundAnimation
	{
		set
		{
			RefreshAnimation("ForegroundSprite", value);
		}
	}
	
	public float ImageScale
	{
		set
		{
			image.transform.localScale = new Vector3(value, value, image.transform.localScale.z);
		}
	}
	
	private void RefreshImage(string str)
	{
		if(image == null || str == string.Empty)
		{
			return;
		}
		
		tk2dSprite sprite = image.GetComponent<tk2dSprite>();
		if(sprite)
		{
			int spriteId = sprite.GetSpriteIdByName(str);
			if(spriteId != -1)
			{
				sprite.SetSprite(spriteId);
			}
		}
	}
	
	private void RefreshSprite(string imageLayer, string str)
	{
		if(image == null || str == string.Empty)
		{
			return;
		}
		
		// A sprite name the collection does not know hides the whole layer; a known name shows the
		// layer and switches it to that sprite.
		Transform t = image.transform.FindChild(imageLayer);
		if(t == null)
		{
			return;
		}
		
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		if(sprite)
		{
			int spriteId = sprite.GetSpriteIdByName(str);
			if(spriteId != -1)
			{
				t.gameObject.SetActive(true);
				sprite.SetSprite(spriteId);
			}
			else
			{
				t.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Plays the named clip on the layer's animator; an unknown clip name changes nothing.
	/// </summary>
	private void RefreshAnimation(string imageLayer, string str)
	{
		if(image == null || str == string.Empty)
		{
			return;
		}
		
		Transform t = image.transform.FindChild(imageLayer);
		if(t == null)
		{
			return;
		}
		
		tk2dSpriteAnimator sprite = t.GetComponent<tk2dSpriteAnimator>();
		if(sprite)
		{
			tk2dSpriteAnimationClip clip = sprite.GetClipByName(str);
			if(clip != null)
			{
				sprite.Play(clip);
			}
		}
	}
	
	public void RefreshItem(CarouselItemRef itemRef)
	{
		currentItemRef = itemRef;
		Text = itemRef.text;
		
		BackgroundSprite = itemRef.backgroundSprite;
		BackgroundAnimation = itemRef.backgroundAnimation;
		
		ForegroundSprite = itemRef.foregroundSprite;
		ForegroundAnimation = itemRef.foregroundAnimation;
	}
	
	/// <summary>
	/// Reached through SendMessage from FancyCarousel. While a move is still running, the offset is
	/// added to its pending target rather than to the current position. Otherwise the move starts
	/// from the current world position.
	/// </summary>
	private void MoveBy(Vector2 moveOffset)
	{
		if(moveScript == null)
		{
			return;
		}
		
		if(moveScript.IsActive)
		{
			Vector2 targetPos = moveScript.TargetPos;
			moveScript.TargetPos = targetPos + moveOffset;
		}
		else
		{
			moveScript.TargetPos = new Vector2(transform.position.x, transform.position.y) + moveOffset;
		}
		
		moveScript.Activate();
	}
	
	private void SetTextAlpha(float a)
	{
		if(text == null)
		{
			return;
		}
		
		tk2dTextMesh textMesh = text.GetComponent<tk2dTextMesh>();
		if(textMesh)
		{
			// While the text is off screen, the alpha is stored on its Transition as the value to
			// reach when it comes on screen, instead of being applied now.
			Transition transition = textMesh.GetComponent<Transition>();
			if(transition.IsOnScreen)
			{
				Color c = textMesh.color;
				c.a = a;
				textMesh.color = c;
			}
			else
			{
				transition.OnScreenAlpha = a;
			}
		}
	}
	
	private void SetImageAlpha(string imageLayer, float a)
	{
		if(image == null)
		{
			return;
		}
	
		Transform t = image.transform.FindChild(imageLayer);
		if(t == null)
		{
			return;
		}
		
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		if(sprite)
		{
			Color c = sprite.color;
			c.a = a;
			sprite.color = c;
		}
	}
	
	/// <summary>
	/// Applies one alpha to the text, to both sprite layers and to any TransitionManager on the
	/// item.
	/// </summary>
	public float Alpha
	{
		set
		{
			SetTextAlpha(value);
			SetImageAlpha("BackgroundSprite", value);
			SetImageAlpha("ForegroundSprite", value);
			
			TransitionManager transitionManager = GetComponent<TransitionManager>();
			if(transitionManager != null)
			{
				transitionManager.OnScreenAlpha = value;
			}
		}
	}
	
	/// <summary>
	/// Toggles rather than sets, so calling twice restores the original state.
	/// </summary>
	public virtual void Select()
	{
		isSelected = !isSelected;
	}
	
	public CarouselItemRef CurrentItemRef { get { return currentItemRef; } }
	
	public bool IsSelected { get { return isSelected; } }
	
	
}
