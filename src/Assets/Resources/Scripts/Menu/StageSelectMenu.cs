/*
 * Stage select menu with a sector carousel and a secret stage carousel that take turns on screen.
 * Choosing the secret entry slides the sector carousel out, then shows the stage carousel, slides
 * it in and activates it. Pressing Back on any device reverses this sequence. Each step waits on a
 * TransitionManager OnComplete handler that unsubscribes itself, so each chain runs once per
 * trigger.
 */
using UnityEngine;
using InControl;

public class StageSelectMenu : Menu
{
	private SectorCarousel carousel;
	private StageSelectCarousel secretStageSelect;
	private TransitionManager sectorCarouselTransition;
	private TransitionManager stageCarouselTransition;

	protected override void Awake()
	{
		carousel = transform.GetComponentInChildren<SectorCarousel>();
		carousel.gameObject.SetActive(false); //need to deactivate it here so attached DarknessGroup doesn't mess with other panels (DarknessGroup on first enable is broken.)
		secretStageSelect = FindHelper.FindComponentInChild<StageSelectCarousel>(transform, "StageCarousel");
		sectorCarouselTransition = carousel.GetComponent<TransitionManager>();
		stageCarouselTransition = secretStageSelect.GetComponent<TransitionManager>();
		base.Awake();
	}

	protected override void OnEnable()
	{
		carousel.OnSecretSelect += HandleSecretSelect;
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		carousel.OnSecretSelect -= HandleSecretSelect;
		base.OnDisable();
	}

	public override void TransitionIn()
	{
		// Awake leaves the carousel object disabled, so it is enabled and its transitions are
		// refreshed before the menu's own transition starts.
		carousel.gameObject.SetActive(true);
		carousel.RefreshTransitions();
		base.TransitionIn();
	}

	public override void TransitionOut()
	{
		carousel.Deactivate();
		base.TransitionOut();
	}

	protected override void FinishTransitionIn()
	{
		// The sector carousel takes input only once the menu has finished entering.
		ActivateSectorCarousel();
		base.FinishTransitionIn();
	}

	protected override void FinishTransitionOut()
	{
		base.FinishTransitionOut();
		carousel.gameObject.SetActive(false);
		secretStageSelect.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		// While the stage carousel is showing, base.Update is skipped and only Back is polled. The
		// first device to press it plays its sound and starts the hide, and the remaining devices
		// are not checked that frame.
		if (secretStageSelect.gameObject.activeInHierarchy)
		{
			for (int i = 0, len = Singleton<DeviceManager>.Instance.NumDevices; i < len; i++)
			{
				InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
				InputControlType controlType = Singleton<PlayerConfigManager>.Instance.GetInputControlType(i, C.InputActions.Back);

				if (device != null && device.GetControl(controlType).WasPressed)
				{
					if (playerSounds != null) playerSounds.PlaySound(i);
					HideSecretStageSelect();
					break;
				}
			}
		}
		else base.Update();
	}

	private void HandleSecretSelect()
	{
		// The stage carousel appears only after the sector carousel's exit completes.
		sectorCarouselTransition.OnComplete += ShowSecretStageSelect;
		sectorCarouselTransition.StartExit();
	}

	private void ShowSecretStageSelect()
	{
		sectorCarouselTransition.OnComplete -= ShowSecretStageSelect;

		carousel.gameObject.SetActive(false);
		secretStageSelect.gameObject.SetActive(true);
		secretStageSelect.RefreshTransitions();
		stageCarouselTransition.StartEnter();
		stageCarouselTransition.OnComplete += FinishStageSelectShow;
	}

	private void FinishStageSelectShow()
	{
		stageCarouselTransition.OnComplete -= FinishStageSelectShow;
		// The stage carousel takes input only after its enter transition completes.
		secretStageSelect.Activate();
	}

	private void HideSecretStageSelect()
	{
		stageCarouselTransition.OnComplete += FinishStageSelectHide;
		stageCarouselTransition.StartExit();
	}

	private void FinishStageSelectHide()
	{
		stageCarouselTransition.OnComplete -= FinishStageSelectHide;

		secretStageSelect.gameObject.SetActive(false);
		carousel.gameObject.SetActive(true); //need to re-enable so that the sector transition can be played
		carousel.RefreshTransitions();
		sectorCarouselTransition.StartEnter();
		sectorCarouselTransition.OnComplete += ActivateSectorCarousel;
	}

	private void ActivateSectorCarousel()
	{
		sectorCarouselTransition.OnComplete -= ActivateSectorCarousel;
		carousel.Activate();
	}
}
