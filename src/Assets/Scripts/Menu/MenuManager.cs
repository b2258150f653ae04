/*
 * Keeps a stack of Menu children and reacts to broadcast messages: PushMenu and PopMenu navigate,
 * MenuTransitionedOut brings in the new top menu, and the Start messages set the game type in
 * GameData and then either push the stage select menu or head for the lobby. Each push or pop
 * transitions the old top menu out and cross-fades music through FadeAudio, starting the new track
 * near the old track's sample position. Apart from the starting menu, which OnStart brings in
 * directly, a new top menu enters only once the old one reports MenuTransitionedOut. OnMenuChanged
 * fires after every change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : ListenerBehaviour
{
	public delegate void MenuAction( Menu menu );
	public MenuAction						OnMenuChanged;

	private Menu							menuRoot;
	private Stack<Menu>						menuStack;

	[SerializeField] private GenericPlayerSoundManager	playerSounds;


	protected override void OnStart()
	{
		menuStack = new Stack<Menu>();
		// Set the root menu
		menuRoot = transform.GetChild( 0 ).GetComponent<Menu>();
		Menu startingMenu = menuRoot;
		switch( Singleton<GameData>.Instance.OpeningMenu )
		{
			case C.MainMenu.Custom:
			{
				startingMenu = FindMenu( "CustomMenu" );
				// The Custom opening is used once; resetting it to Top makes the next load start
				// at the root.
				Singleton<GameData>.Instance.OpeningMenu = C.MainMenu.Top;
				break;
			}

			default:
				break;
		}
		// FindMenu returns null if CustomMenu is missing, in which case nothing is pushed and the
		// stack stays empty.
		if( startingMenu != null )
		{
			PushMenu( startingMenu );
			startingMenu.TransitionIn();
		}

		base.OnStart();
	}

	protected override void AddListeners()
	{
		listeners.Add( new Listener( "PushMenu", gameObject, "HandleIntMessage" ) );
		listeners.Add( new Listener( "PopMenu", gameObject, "HandleMessage" ) );
		listeners.Add( new Listener( "MenuTransitionedOut", gameObject, "HandleMessage" ) );
		listeners.Add( new Listener( "StartPresetGame", gameObject, "HandleIntMessage" ) );
		listeners.Add( new Listener( "StartPartyGame", gameObject, "HandleIntMessage" ) );
		listeners.Add( new Listener( "StartCustomGame", gameObject, "HandleIntMessage" ) );
		listeners.Add( new Listener( "StartChaosGame", gameObject, "HandleMessage" ) );
		listeners.Add( new Listener( "StartFaveGame", gameObject, "HandleIntMessage" ) );
		listeners.Add( new Listener( "StartDemoGame", gameObject, "HandleMessage" ) );
		listeners.Add( new Listener( "StartFestivalDemoGame", gameObject, "HandleIntMessage" ) );

		// we could hardcode this in each case but just being safe and using a specific message for overriding
		listeners.Add( new Listener( "ForceCustomGame", gameObject, "HandleMessage" ) );
	}

	public void HandleMessage( Message m )
	{
		GameObject messageSource = m.MessageSource;
		if( m.MessageName == "MenuTransitionedOut" )
		{
			// The sender is not checked: whichever menu finishes leaving, the current top, already
			// updated by PushMenu or PopMenu, transitions in.
			menuStack.Peek().TransitionIn();
		}
		else if( m.MessageName == "PopMenu" )
		{
			PopMenu();
		}
		else if( m.MessageName == "StartDemoGame" )
		{
			Singleton<GameData>.Instance.GameType = C.GameType.Demo;
			TransitionToLobby();
		}
		else if( m.MessageName == "ForceCustomGame" )
		{
			Singleton<GameData>.Instance.GameType = C.GameType.Custom;
			// With any sector unlocked, StageSelectMenu is pushed only when random sectors are off
			// and no sector is chosen yet (SectorNumber -1), otherwise the lobby is entered
			// directly; with none unlocked, sector 0 is forced. Every Start handler except the two
			// demo ones follows this branching.
			if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
			{
				if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
				{
					Menu sectorMenu = FindMenu( "StageSelectMenu" );
					PushMenu( sectorMenu );
				}
				else
				{
					TransitionToLobby();
				}
			}
			else
			{
				Singleton<GameData>.Instance.SectorNumber = 0;
				TransitionToLobby();
			}
		}
		else if( m.MessageName == "StartChaosGame" )
		{
			if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
			{
				Singleton<GameData>.Instance.GameType = C.GameType.Chaos;
				if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
				{
					Menu sectorMenu = FindMenu( "StageSelectMenu" );
					PushMenu( sectorMenu );
				}
				else
				{
					Singleton<GameData>.Instance.GameType = C.GameType.Chaos;
					// Chaos bags are refreshed only on the paths that go straight to the lobby,
					// not when stage select is pushed.
					Singleton<RuleManager>.Instance.RefreshChaosBags();
					TransitionToLobby();
				}
			}
			else
			{
				Singleton<GameData>.Instance.SectorNumber = 0;
				Singleton<GameData>.Instance.GameType = C.GameType.Chaos;
				Singleton<RuleManager>.Instance.RefreshChaosBags();
				TransitionToLobby();
			}
		}
	}

	public void HandleIntMessage( IntMessage m )
	{
		if( m.MessageName == "PushMenu" )
		{
			// The menu name comes from the message's string value and the controlling player from
			// its int; unknown names are ignored.
			Menu menu = FindMenu( m.MessageValue );
			if( menu != null )
			{
				menu.controllingPlayer = m.Int;
				PushMenu( menu );
			}
		}
		else if( m.MessageName == "StartPresetGame" )
		{
			if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
			{
				Singleton<GameData>.Instance.GameType = C.GameType.Preset;
				if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
				{
					Menu sectorMenu = FindMenu( "StageSelectMenu" );
					PushMenu( sectorMenu );
				}
				else
				{
					Singleton<GameData>.Instance.GameType = C.GameType.Preset;
					TransitionToLobby();
				}
			}
			else
			{
				Singleton<GameData>.Instance.SectorNumber = 0;
				Singleton<GameData>.Instance.GameType = C.GameType.Preset;
				TransitionToLobby();
			}
		}
		else if( m.MessageName == "StartPartyGame" )
		{
			if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
			{
				Singleton<GameData>.Instance.GameType = C.GameType.Party;
				// The party ruleset is cleared before stage select can be pushed; party and chaos
				// bags are refreshed only on the direct lobby paths.
				Singleton<RuleManager>.Instance.ClearPartyRuleset();
				if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
				{
					Menu sectorMenu = FindMenu( "StageSelectMenu" );
					PushMenu( sectorMenu );
				}
				else
				{
					Singleton<GameData>.Instance.GameType = C.GameType.Party;
					Singleton<RuleManager>.Instance.RefreshPartyBags();
					Singleton<RuleManager>.Instance.RefreshChaosBags();
					TransitionToLobby();
				}
			}
			else
			{
				Singleton<GameData>.Instance.SectorNumber = 0;
				Singleton<GameData>.Instance.GameType = C.GameType.Party;
				Singleton<RuleManager>.Instance.RefreshPartyBags();
				Singleton<RuleManager>.Instance.RefreshChaosBags();
				TransitionToLobby();
			}
		}
		else if( m.MessageName == "StartCustomGame" )
		{
			// An invalid custom ruleset opens a two-option popup for the sending player instead of
			// starting; both options close the popup, and the second carries ForceCustomGame,
			// which HandleMessage treats like a valid custom start.
			if( Singleton<RuleManager>.Instance.HasValidCustomRuleset() == false )
			{
				OptionArg option0 = new OptionArg();
				option0.Name = "Option0";
				option0.MessageName = string.Empty;
				option0.MessageValue = string.Empty;
				option0.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
				option0.Text = "whoops";

				OptionArg option1 = new OptionArg();
				option1.Name = "Option1";
				option1.MessageName = "ForceCustomGame";
				option1.MessageValue = string.Empty;
				option1.OnOptionSelect += Singleton<PopupManager>.Instance.PopPopup;
				option1.Text = "don't care";

				OptionArg[] popupOptions = { option0, option1 };
				Popup popup = Singleton<PopupManager>.Instance.CreateBasicPopup( "ImpossibleRulesetPopup", m.Int, "this game is unwinnable \n(or close to it)", popupOptions );
				popup.PlayerSounds = playerSounds;
				Singleton<PauseManager>.Instance.RefreshControllingPlayer( m.Int );
				Singleton<PopupManager>.Instance.PushPopup( popup );
			}
			else
			{
				Singleton<GameData>.Instance.GameType = C.GameType.Custom;
				if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
				{
					if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
					{
						Menu sectorMenu = FindMenu( "StageSelectMenu" );
						PushMenu( sectorMenu );
					}
					else
					{
						TransitionToLobby();
					}
				}
				else
				{
					Singleton<GameData>.Instance.SectorNumber = 0;
					TransitionToLobby();
				}
			}
		}
		else if( m.MessageName == "StartFaveGame" )
		{
			Singleton<GameData>.Instance.GameType = C.GameType.Fave;
			if( Singleton<UnlockManager>.Instance.GetNumberOfSectorUnlocks() > 0 )
			{
				if( Singleton<GameData>.Instance.RandomizedSector == false && Singleton<GameData>.Instance.SectorNumber == -1 )
				{
					Menu sectorMenu = FindMenu( "StageSelectMenu" );
					PushMenu( sectorMenu );
				}
				else
				{
					TransitionToLobby();
				}
			}
			else
			{
				Singleton<GameData>.Instance.SectorNumber = 0;
				TransitionToLobby();
			}
		}
		else if( m.MessageName == "StartFestivalDemoGame" )
		{
			Singleton<GameData>.Instance.GameType = C.GameType.FestivalDemo;
			TransitionToLobby();
		}
	}

	private void PushMenu( Menu menu )
	{
		// Transition out current menu.
		Menu currentMenu = null;
		bool shouldFadeIn = true;
		AudioSource currentSource = null;
		// With an empty stack, as on the first push from OnStart, nothing transitions out and no
		// music position is carried over.
		if( menuStack.Count > 0 )
		{
			currentMenu = menuStack.Peek();
			if( currentMenu != null )
			{
				currentMenu.TransitionOut();

				if( menu.name == "TransitionToLobby" )
				{
					// For the TransitionToLobby menu, StartFadeOut gets false as its second
					// argument.
					shouldFadeIn = false;
				}

				FadeAudio fadeAudio = currentMenu.GetComponent<FadeAudio>();
				currentSource =  currentMenu.GetComponent<AudioSource>();
				if( fadeAudio != null )
				{
					fadeAudio.StartFadeOut( currentMenu.name, shouldFadeIn );
				}
			}
		}

		// Add new menu and fade in its music.
		menuStack.Push( menu );

		// The music handoff needs FadeAudio on the incoming menu; the position sync also needs an
		// AudioSource on the outgoing menu and a clip on the incoming one.
		if( menu.GetComponent<FadeAudio>() != null )
		{
			if( currentSource != null )
			{
				AudioSource targetSource = menu.GetComponent<AudioSource>();
				// The old playback position is reduced by whole new-clip lengths: 250000 samples
				// into a 100000-sample clip gives 150000, then 50000; a position exactly equal to
				// the clip length is kept.
				int currentSamples = currentSource.timeSamples;
				while( currentSamples > targetSource.clip.samples )
				{
					currentSamples -= targetSource.clip.samples;
					if( currentSamples < 0 )
					{
						currentSamples = 0;
						break;
					}
				}
				targetSource.timeSamples = currentSamples;
			}
			menu.GetComponent<FadeAudio>().StartFadeIn( menu.name );
		}

		if( OnMenuChanged != null )
		{
			OnMenuChanged( menu );
		}
	}

	private void PopMenu()
	{
		// The root is never popped: with one menu left this does nothing. Both menus are expected
		// to carry an AudioSource, with a clip on the new one, and a FadeAudio.
		if( menuStack.Count > 1 )
		{
			var oldMenu = menuStack.Peek();
			Menu newMenu = null;
			AudioSource oldSource = oldMenu.GetComponent<AudioSource>();
			// The old menu starts leaving before the pop; its FinishTransitionOut later sends
			// MenuTransitionedOut, which brings in the new top.
			oldMenu.TransitionOut();
			menuStack.Pop();
			newMenu = menuStack.Peek();
			oldMenu.GetComponent<FadeAudio>().StartFadeOut( oldMenu.name, true );

			AudioSource newSource = newMenu.GetComponent<AudioSource>();
			int oldSamples = oldSource.timeSamples;
			while( oldSamples > newSource.clip.samples )
			{
				oldSamples -= newSource.clip.samples;
				if( oldSamples < 0 )
				{
					oldSamples = 0;
					break;
				}
			}
			newSource.timeSamples = oldSamples;

			newMenu.GetComponent<FadeAudio>().StartFadeIn( newMenu.name );

			if( OnMenuChanged != null )
			{
				OnMenuChanged( newMenu );
			}
		}
		
	}

	private Menu FindMenu( string menuName )
	{
		Transform menuTransform = FindHelper.FindChild( transform, menuName );
		Menu menu = null;
		if( menuTransform != null )
		{
			// Activates the found object as a side effect, even when it has no Menu component and
			// null is returned.
			menuTransform.gameObject.SetActive( true );
			menu = menuTransform.GetComponent<Menu>();
		}
		return menu;
	}

	private void TransitionToLobby()
	{
		Menu transitionToLobby = FindMenu( "TransitionToLobby" );
		if( transitionToLobby != null )
		{
			PushMenu( transitionToLobby );
		}
		// Broadcast with a null source even when no TransitionToLobby menu exists.
		Messenger.SendToListeners( new Message( null, "TransitionToLobby", string.Empty ) );
	}

	public string CurrentMenu
	{
		// Stack.Peek throws InvalidOperationException when the stack is empty.
		get { return menuStack.Peek().gameObject.name; }
	}
}
