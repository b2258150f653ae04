/*
 * Defines the shared set of thirteen player inputs as an InControl action set; the constructor
 * creates every action first and then asks the subclass for its default key bindings.
 */
using InControl;
using UnityEngine;


public abstract class PlayerActions : PlayerActionSet
{
	public PlayerAction Select;
	public PlayerAction Back;
	public PlayerAction Menu1;
	public PlayerAction Menu2;
	public PlayerAction Pause;
	public PlayerAction MenuUp;
	public PlayerAction MenuDown;
	public PlayerAction MenuLeft;
	public PlayerAction MenuRight;
	public PlayerAction Thrust;
	public PlayerAction Shoot;
	public PlayerAction ClassicAimLeft;
	public PlayerAction ClassicAimRight;


	protected abstract void InitDefaultBinding ();

	/// <summary>
	/// Order matters here: InitDefaultBinding calls AddDefaultBinding on these fields, so
	/// InitActions must run first or the subclass would reach null actions. Controllers are left
	/// out when listening for new bindings.
	/// </summary>
	public PlayerActions() {
		ListenOptions.IncludeControllers = false;

		InitActions();
		InitDefaultBinding();	
	}

	protected void InitActions() {
		Select = CreatePlayerAction("Select");
		Back = CreatePlayerAction("Back");
		Menu1 = CreatePlayerAction("Misc1");
		Menu2 = CreatePlayerAction("Misc2");
		Pause = CreatePlayerAction("Pause");
		MenuUp = CreatePlayerAction("MenuUp");
		MenuDown = CreatePlayerAction("MenuDown");
		MenuLeft = CreatePlayerAction("MenuLeft");
		MenuRight = CreatePlayerAction("MenuRight");
		Thrust = CreatePlayerAction("Thrust");
		Shoot = CreatePlayerAction("Shoot");
		ClassicAimLeft = CreatePlayerAction("ClassicAimLeft");
		ClassicAimRight = CreatePlayerAction("ClassicAimRight");
	}
}
