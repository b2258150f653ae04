/*
 * Carousel for choosing a sector before a match. Awake adds one entry per sector that is not
 * locked or has been unlocked, records each entry's SectorManager index in itemSectorNumbers, then
 * instantiates a prefab item per entry and the dots. Select writes the choice into the shared
 * GameData singleton, with position 0 meaning a random sector, and sends a start message chosen by
 * GameData's game type. Holding Pause and Menu2 together on any device instead triggers a secret
 * select that stores the sector and raises OnSecretSelect, at most once per enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InControl;

public class SectorCarousel : ImageCarousel
{
    #region

    [SerializeField]
    private GameObject carouselItemPrefab;

    [SerializeField]
    private string backgroundSpriteName = string.Empty;
    #endregion

    // Private
    const int ItemOffset = 2;

    private SectorManager sectorManager;

    // Sector number of each sector item, in carousel order.
    private List<int> itemSectorNumbers = new List<int>();

    // Secret select flags
    private bool secretSelect;

    #region Delegate
    /// <summary>
    /// Raised by SecretSelect in place of the start-game messages that Select sends.
    /// </summary>
    public SectorCarouselAction OnSecretSelect;

    public delegate void SectorCarouselAction();
    #endregion

    #region Init
    protected override void Awake()
    {
        base.Awake();
        sectorManager = Singleton<SectorManager>.Instance;

        PopulateItemRefs();
        PopulateCarouselItems();
        PopulateCarouselDots();

        // Position 0 is the random-sector choice; with nothing before it, the left triangle is
        // hidden from the start.
        if (this.activeItemIndex == 0)
        {
            ForceHideLeftTri();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clearing the flag lets the secret combo fire again each time the carousel is re-enabled.
        secretSelect = false;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Create item refs for each sector.
    /// </summary>
    private void PopulateItemRefs()
    {
        int numSectors = this.sectorManager.NumSectors;
        for (int i = 0; i < numSectors; i++)
        {
            SectorData sectorData = sectorManager.GetSector(i);
            // Only add unlocked sectors.
            if (sectorData.Locked && !Singleton<UnlockManager>.Instance.IsSectorUnlocked(sectorData.SectorID))
                continue;
                
            CarouselItemRef newItemRef = new CarouselItemRef();
            newItemRef.backgroundSprite = backgroundSpriteName;
            newItemRef.foregroundSprite = sectorData.Icon;
            newItemRef.text = sectorData.Name;
            
            // Stores the SectorManager index, not SectorID, so skipped sectors leave gaps: with
            // sectors 0, 1 and 2 and only 1 skipped, the list is [0, 2].
            itemSectorNumbers.Add(i);
            AddItem(newItemRef);
        }
    }

    private void PopulateCarouselItems()
    {
        int numSpawns = items.Count;
        carouselItems = new CarouselItem[numSpawns];
        
        for (int i = 0; i < items.Count; i++)
        {
            GameObject carouselItem = Instantiate(carouselItemPrefab,
                                                  new Vector3(moveOffset.x * i, transform.position.y, 0),
                                                  transform.rotation) as GameObject;
            
            ImageCarouselItem sectorCarouselItem = carouselItem.GetComponent<ImageCarouselItem>();
            
            tk2dSprite backgroundSprite = FindHelper.FindComponentInChild<tk2dSprite>(sectorCarouselItem.transform,
                                                                                      "BackgroundSprite");
            tk2dSprite foregroundSprite = FindHelper.FindComponentInChild<tk2dSprite>(sectorCarouselItem.transform,
                                                                                      "ForegroundSprite");
            
            backgroundSprite.SetSprite(items[i].backgroundSprite);
            foregroundSprite.SetSprite(items[i].foregroundSprite);
            
            // Mathf.Abs(1) is 1, so only the item right after the active one is force-unfocused;
            // every other non-active item starts hidden.
            if (i == activeItemIndex)
            {
                sectorCarouselItem.ForceFocus();
            }
            else if ((i - activeItemIndex) == Mathf.Abs(1))
            {
                sectorCarouselItem.ForceUnfocus();
            }
            else
            {
                sectorCarouselItem.Hide();
            }
            
            sectorCarouselItem.Text = items[i].text.ToLower();
            
            carouselItem.transform.parent = itemContainer;
            // Each item starts at zero x and y scale with z kept, so it is not visible until it is
            // scaled up.
            carouselItem.transform.localScale = new Vector3(0, 0, carouselItem.transform.localScale.z);
            
            carouselItems[i] = sectorCarouselItem;
        }
    }
    #endregion

    #region Secret Select
    protected override void HandleInput()
    {
    	base.HandleInput();

        // The flag stops a held combo from calling SecretSelect again on later frames.
        if (this.secretSelect)
            return;

        // The secret combo needs a specific sector, so it is ignored on the random-sector
        // position.
        if (this.activeItemIndex == 0)
        {
            return;
        }

        int numDevices = Singleton<DeviceManager>.Instance.NumDevices;
        for (int i = 0; i < numDevices; i++)
        {
            InputDevice device = Singleton<DeviceManager>.Instance.GetDevice(i);
            if (device == null)
            {
                continue;
            }


            PlayerConfigManager playerConfigManager = Singleton<PlayerConfigManager>.Instance;

            // Bindings are looked up with the device index i as the player index, and both the
            // Pause and Menu2 controls must be held at once.
            InputControlType pauseControl = playerConfigManager.GetInputControlType(i, C.InputActions.Pause);
            InputControlType backControl = playerConfigManager.GetInputControlType(i, C.InputActions.Menu2);
            if (device.GetControl(pauseControl).IsPressed && device.GetControl(backControl).IsPressed)
            {
                SecretSelect();
            }
        }
    }
    #endregion

    /// <summary>
    /// Call after changing index of the items
    /// </summary>
    public void RefreshTransitions()
    {
        // Staggers entry delays 0.08 apart: 0.08 is added first when the left triangle is shown,
        // then the active item and its direct neighbours get delays in index order, then every
        // dot. With active index 2, five items and three dots: items 1, 2 and 3 get 0.08, 0.16 and
        // 0.24, the dots 0.32, 0.40 and 0.48; hidden items get no delay and do not advance it.
        float enterDelay = 0f;

        // Activate the triangles.
        if (activeItemIndex == 0)
        {
            leftTri.GetComponent<Transition>().OnScreenScale = Vector2.zero;
        }
        else
        {
            leftTri.GetComponent<Transition>().OnScreenScale = Vector2.one;
            enterDelay += 0.08f;
        }

        for (int i = 0; i < carouselItems.Length; i++)
        {
            ImageCarouselItem item = (ImageCarouselItem)carouselItems[i];
            if (i == activeItemIndex)
            {
                item.GetComponent<Transition>().OnScreenScale = item.FocusedScale;
                item.GetComponent<Transition>().EnterDelay = enterDelay;
                enterDelay += 0.08f;
            }
            else if (Mathf.Abs(i - activeItemIndex) == 1)
            {
                item.GetComponent<Transition>().OnScreenScale = item.UnfocusedScale;
                item.GetComponent<Transition>().EnterDelay = enterDelay;
                enterDelay += 0.08f;
            }
            else
            {
                item.GetComponent<Transition>().OnScreenScale = item.HiddenScale;
            }
        }

        for (int i = 0; i < carouselDots.Length; i++)
        {
            carouselDots[i].GetComponent<Transition>().EnterDelay = enterDelay;
            enterDelay += 0.08f;
        }
    }

    #region Selection
    protected override void Select(int playerId)
    {
        // Position 0 stores a random sector as SectorNumber -1; any other position k reads
        // itemSectorNumbers[k - 1], as the sector entries sit one behind carousel positions.
        if (this.activeItemIndex == 0)
        {
            Singleton<GameData>.Instance.RandomizedSector = true;
            Singleton<GameData>.Instance.SectorNumber = -1;
        }
        else
        {
            Singleton<GameData>.Instance.RandomizedSector = false;
            Singleton<GameData>.Instance.SectorNumber = itemSectorNumbers[activeItemIndex - 1];
        }

        // Each game type sends its own start message carrying the selecting player's id; Custom
        // sends ForceCustomGame instead when RuleManager reports no valid custom ruleset, and
        // unlisted types send nothing.
        switch (Singleton<GameData>.Instance.GameType)
        {
            case C.GameType.Preset:
                Messenger.SendToListeners(new IntMessage(gameObject, "StartPresetGame", string.Empty, playerId));
                break;
            case C.GameType.Party:
                Messenger.SendToListeners(new IntMessage(gameObject, "StartPartyGame", string.Empty, playerId));
                break;
            case C.GameType.Chaos:
                Messenger.SendToListeners(new IntMessage(gameObject, "StartChaosGame", string.Empty, playerId));
                break;
            case C.GameType.Custom:
                if (!Singleton<RuleManager>.Instance.HasValidCustomRuleset())
                {
                    Messenger.SendToListeners(new IntMessage(gameObject, "ForceCustomGame", string.Empty, playerId));
                }
                else
                {
                    Messenger.SendToListeners(new IntMessage(gameObject, "StartCustomGame", string.Empty, playerId));
                }
                break;
            case C.GameType.Fave:
                Messenger.SendToListeners(new IntMessage(gameObject, "StartFaveGame", string.Empty, playerId));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stores the chosen sector as Select does, but raises OnSecretSelect rather than starting a
    /// game, and sets the flag that HandleInput checks.
    /// </summary>
    private void SecretSelect()
    {
        if (this.activeItemIndex <= 0)
        {
            return;
        }
        
        Singleton<GameData>.Instance.RandomizedSector = false;
        Singleton<GameData>.Instance.SectorNumber = itemSectorNumbers[activeItemIndex - 1];
        
        if (OnSecretSelect != null)
        {
            OnSecretSelect();
        }
        
        secretSelect = true;
    }
    #endregion

}
