/*
 * Counts overlapping thrust, forced thrust and boost periods from PlayerThrust, so the
 * ThrustEffect child stays on while any of them runs. Counting happens only while isActive, and
 * Deactivate clears the count and hides the effect at once.
 */
using UnityEngine;

public class ShowThrustEffect : MonoBehaviour
{

	private PlayerThrust thrustScript;
	private ThrustEffect thrustEffect;
	private bool isActive;
	private int numActivations = 0;

	private void Awake()
	{
		thrustScript = GetComponent<PlayerThrust>();
		thrustEffect = GetComponentInChildren<ThrustEffect>();
	}

	private void OnEnable()
	{
		thrustScript.OnThrustStart += StartEffect;
		thrustScript.OnForcedThrustStart += StartEffect;
		thrustScript.OnBoostStart += StartEffect;
		thrustScript.OnThrustStop += StopEffect;
		thrustScript.OnForcedThrustStop += StopEffect;
		thrustScript.OnBoostStop += StopEffect;

		Activate();
	}
	
	private void OnDisable()
	{
		thrustScript.OnThrustStart -= StartEffect;
		thrustScript.OnForcedThrustStart -= StartEffect;
		thrustScript.OnBoostStart -= StartEffect;
		thrustScript.OnThrustStop -= StopEffect;
		thrustScript.OnForcedThrustStop -= StopEffect;
		thrustScript.OnBoostStop -= StopEffect;

		Deactivate();
	}

	private void StartEffect()
	{
		if(isActive)
		{
			// Example: thrust start gives 1 and shows the effect, boost start gives 2, thrust stop
			// gives 1 and the effect stays, and boost stop gives 0 and hides it.
			if(numActivations == 0)
			{
				thrustEffect.Activate();
			}

			numActivations++;
		}
	}

	private void StopEffect()
	{
		// Extra stop events are ignored so the count never goes below zero.
		if(isActive && numActivations > 0)
		{
			numActivations--;

			if(numActivations == 0)
			{
				thrustEffect.Deactivate();
			}
		} 
	}

	public void Activate()
	{
		if(!isActive)
		{
			isActive = true;
			if(numActivations > 0)
			{
				thrustEffect.Activate();
			}
		}
	}

	public void Deactivate()
	{
		if(isActive)
		{
			isActive = false;
			numActivations = 0;
			thrustEffect.DeactivateImmediately();
		}
	}
}
