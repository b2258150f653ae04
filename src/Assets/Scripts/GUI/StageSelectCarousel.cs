/*
 * Carousel for choosing a stage within the sector stored in GameData.SectorNumber. Each time it is
 * enabled it clears its entries, adds one per stage of that sector, destroys any previously
 * spawned items, instantiates fresh ones and the dots, and only then runs the base OnEnable, so
 * the list follows whichever sector was chosen since. Select hands the active position to GameData
 * as a stage override and sends the start message for Preset, Custom or Fave games; other game
 * types send nothing.
 */
using System;
using InControl;
using UnityEngine;

public class StageSelectCarousel : ImageCarousel
{
    #region
    [SerializeField]
    private GameObject carouselItemPrefab;

    [SerializeField]
    private string backgroundSpriteName = string.Empty;
    #endregion

    #region Cache
    // Private
    private SectorManager sectorManager;
    private GameData gameData;
    #endregion

    #region Init
    protected override void Awake()
    {
        base.Awake();
        sectorManager = Singleton<SectorManager>.Instance;
        gameData = Singleton<GameData>.Instance;
    }

    protected override void OnEnable()
    {
        // Rebuilding comes first so base.OnEnable runs once the new entries exist.
        PopulateItemRefs();
        PopulateCarouselItems();
        PopulateCarouselDots();

        base.OnEnable();
    }
    #endregion

    #region Helpers
    private void PopulateItemRefs()
    {
        int numStages = this.sectorManager.GetNumStages(gameData.SectorNumber);

        items.Clear();
        // Dropping currentItemRef keeps no reference to an entry from the previous list.
        currentItemRef = null;

        for (int i = 0; i < numStages; i++)
        {
            StageData stageData = this.sectorManager.GetStage(gameData.SectorNumber, i);
                
            CarouselItemRef newItemRef = new CarouselItemRef();
            newItemRef.backgroundSprite = backgroundSpriteName;
            newItemRef.foregroundSprite = stageData.Thumbnail;
            newItemRef.text = stageData.Name;
            
            AddItem(newItemRef);
        }
    }

    private void PopulateCarouselItems()
    {
        // Items from an earlier enable are destroyed and the active index returns to 0, so each
        // rebuilt list opens on its first stage.
        if(carouselItems != null)
        {
            for (int i = 0; i < carouselItems.Length; i++)
            {
                Destroy(carouselItems[i].gameObject);
            }
            carouselItems = null;
            this.activeItemIndex = 0;
        }

        int numSpawns = items.Count;
        carouselItems = new CarouselItem[numSpawns];

        for (int i = 0; i < items.Count; i++)
        {
            GameObject carouselItem = Instantiate(carouselItemPrefab,
                                                  new Vector3(moveOffset.x * i, transform.position.y, 0),
                                                  transform.rotation) as GameObject;

            ImageCarouselItem imageCarouselItem = carouselItem.GetComponent<ImageCarouselItem>();

            tk2dSprite backgroundSprite = FindHelper.FindComponentInChild<tk2dSprite>(imageCarouselItem.transform,
                                                                                      "BackgroundSprite");
            tk2dSprite foregroundSprite = FindHelper.FindComponentInChild<tk2dSprite>(imageCarouselItem.transform,
                                                                                      "ForegroundSprite");

            backgroundSprite.SetSprite(items[i].backgroundSprite);
            // Backgrounds get a fixed dark blue-grey tint (65, 65, 75 out of 255) and foregrounds
            // are reset to white.
            backgroundSprite.color = new Color(65f / 255f, 65f / 255f, 75f / 255f);

            foregroundSprite.SetSprite(items[i].foregroundSprite);
			foregroundSprite.color = Color.white;
            
            if (i == activeItemIndex)
            {
                imageCarouselItem.ForceFocus();
            }
            else if ((i - activeItemIndex) == Mathf.Abs(1))
            {
                imageCarouselItem.ForceUnfocus();
            }
            else
            {
                imageCarouselItem.Hide();
            }
            
            imageCarouselItem.Text = items[i].text.ToLower();
            
            carouselItem.transform.parent = itemContainer;
            // Items start at zero x and y scale with z kept.
            carouselItem.transform.localScale = new Vector3(0, 0, carouselItem.transform.localScale.z);
    
            carouselItems[i] = imageCarouselItem;
        }
    }
    #endregion

    /// <summary>
    /// Call after changing index of the items
    /// </summary>
    public void RefreshTransitions()
    {
        // Worked for index 0: the left triangle gets zero scale and adds no delay, item 0 gets 0,
        // item 1 gets 0.08, later items are hidden without delay, and the dots start at 0.16 and
        // rise by 0.08 each.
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
    	// The carousel position is the stage index within the sector, since entries were added in
    	// stage order from 0.
    	gameData.OverrideStageSelection(this.activeItemIndex);

        // Custom games with no valid custom ruleset send ForceCustomGame instead of
        // StartCustomGame; every message carries the selecting player's id.
        switch (Singleton<GameData>.Instance.GameType)
        {
            case C.GameType.Preset:
                Messenger.SendToListeners(new IntMessage(gameObject, "StartPresetGame", string.Empty, playerId));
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
    #endregion
}
