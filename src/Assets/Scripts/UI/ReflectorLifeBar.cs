/*
 * A life bar that drains from maxLife to zero while active, shows the remaining fraction as the
 * bar sprite's x scale and raises OnLifeDepleted at zero.
 */
using UnityEngine;

public class ReflectorLifeBar : MonoBehaviour
{
	public delegate void ReflectorLifebarAction();
	
	public ReflectorLifebarAction OnLifeDepleted;

	private float decayRate;
	
	private float currentLife;
	
	[HideInInspector]
	public float maxLife = 100f;
	
	public float decayTime = 14f;
	
	private Scale scaleScript;
	
	private tk2dSprite barSprite;
	
	private tk2dSprite leftCapSprite;
	
	private tk2dSprite rightCapSprite;
	
	private bool isActive;

	void Awake()
	{
		barSprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "Bar");
		leftCapSprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "LeftCap");
		rightCapSprite = FindHelper.FindComponentInChild<tk2dSprite>(transform, "RightCap");
		scaleScript = barSprite.GetComponent<Scale>();

		// Computed once here: with the defaults, 100 / 14 is about 7.14 per second, so a full bar
		// drains in 14 active seconds.
		decayRate = maxLife / decayTime;
	}

	void OnEnable()
	{
		ResetToMax();
		isActive = false;
	}

	void Update ()
	{
		if (!isActive)
		{
			return;
		}
		
		// Once life reaches zero this branch no longer runs, so the drain raises OnLifeDepleted
		// only once per fill.
		if (currentLife > 0f)
		{
			currentLife -= decayRate * Time.deltaTime;
			
			if (currentLife <= 0f)
			{
				currentLife = 0f;

				if (OnLifeDepleted != null)
					OnLifeDepleted();
			}

			RefreshLifeBar();
		}
	}
	
	public void ResetToMax()
	{
		currentLife = maxLife;
	}

	public void DecreaseLife()
	{
		// Unlike the drain, this path raises the event on every call while life is at or below
		// zero.
		--currentLife;
		
		RefreshLifeBar();

		if (currentLife <= 0f && OnLifeDepleted != null)
			OnLifeDepleted();
	}

	public void Activate()
	{
		isActive = true;
	}
	
	public void Deactivate()
	{
		isActive = false;
	}
	
	public void RefreshLifeBar()
	{
		float progress = currentLife / maxLife;
		
		barSprite.transform.localScale = new Vector3(progress, 1f, transform.localScale.z);
	}
}
