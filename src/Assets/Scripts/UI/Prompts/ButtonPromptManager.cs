/*
 * Keeps the child button prompts in step with the active menu of the assigned MenuManager. On each
 * menu change it moves the controlling-player subscription from the previous menu to the new one.
 * If the new menu has a MenuPromptManager, its three action prompts are copied in and each prompt
 * is shown or hidden. A change of controlling player updates every prompt's button icon.
 */
using UnityEngine;

public class ButtonPromptManager : MonoBehaviour
{
    [SerializeField]
    private MenuManager menuManager;

    private ButtonPrompt[] buttonPrompts;
    private Menu currentMenu;

    private void Awake()
    {
        buttonPrompts = GetComponentsInChildren<ButtonPrompt>();
    }

    private void OnEnable()
    {
        menuManager.OnMenuChanged += HandleMenuChanged;

        // Restores the subscription that OnDisable removed, so a re-enabled manager still follows
        // the current menu's controlling player.
        if (currentMenu != null)
        {
            currentMenu.OnControllingPlayerChanged += RefreshButtonIcons;
        }
    }

    private void OnDisable()
    {
        menuManager.OnMenuChanged -= HandleMenuChanged;

        if (currentMenu != null)
        {
            currentMenu.OnControllingPlayerChanged -= RefreshButtonIcons;
        }
    }

    private void HandleMenuChanged(Menu menu)
    {
        // A null menu is ignored and the previous menu stays current.
        if (menu == null)
        {
            return;
        }

        if (currentMenu != null)
        {
            currentMenu.OnControllingPlayerChanged -= RefreshButtonIcons;
        }
        menu.OnControllingPlayerChanged += RefreshButtonIcons;

        MenuPromptManager menuPrompt = menu.GetComponent<MenuPromptManager>();
        if (menuPrompt != null)
        {
            RefreshButtonPromptText(menuPrompt);
            ShowHideButtonPrompts();
        }

        // currentMenu changes even without a MenuPromptManager, and in that case the prompts keep
        // the text from the previous menu.
        currentMenu = menu;
    }

    private void RefreshButtonPromptText(MenuPromptManager menuPrompts)
    {
        if (menuPrompts == null) { return; }

        // Needs at least three child prompts; the first three found take Action2, Action3 and
        // Action4 in that order.
        buttonPrompts[0].RefreshText(menuPrompts.Action2Prompt);
        buttonPrompts[1].RefreshText(menuPrompts.Action3Prompt);
        buttonPrompts[2].RefreshText(menuPrompts.Action4Prompt);
    }

    private void RefreshButtonIcons(int playerId)
    {
        for (int i = 0; i < buttonPrompts.Length; ++i)
        {
            buttonPrompts[i].RefreshButtonIcon(playerId);
        }
    }

    private void ShowHideButtonPrompts()
    {
        for (int i = 0; i < buttonPrompts.Length; ++i)
        {
            buttonPrompts[i].TransitionAppropriately();
        }
    }
}
