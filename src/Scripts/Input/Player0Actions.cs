/*
 * Four keyboard layouts, one subclass per player, each binding the same thirteen actions to its
 * own cluster of keys so up to four players can share one keyboard. Gameplay and menu actions
 * share keys: in every layout the thrust and aim keys also drive MenuUp, MenuLeft and MenuRight.
 */
using InControl;
using UnityEngine;


public class Player0Actions : PlayerActions {
	protected override void InitDefaultBinding () {
		Thrust.AddDefaultBinding(Key.W);
		Shoot.AddDefaultBinding(Key.E);
		ClassicAimLeft.AddDefaultBinding(Key.A);
		ClassicAimRight.AddDefaultBinding(Key.D);
		
		// Each of these keys is also bound to a gameplay action above, so one press fires both;
		// for example, W is both Thrust and MenuUp.
		MenuUp.AddDefaultBinding(Key.W);
		MenuDown.AddDefaultBinding(Key.S);
		MenuLeft.AddDefaultBinding(Key.A);
		MenuRight.AddDefaultBinding(Key.D);
		Select.AddDefaultBinding(Key.E);
		Back.AddDefaultBinding(Key.Q);
		Menu1.AddDefaultBinding(Key.Z);
		Menu2.AddDefaultBinding(Key.X);
		Pause.AddDefaultBinding(Key.Escape);
	}
}

public class Player1Actions : PlayerActions {
	protected override void InitDefaultBinding () {
		Thrust.AddDefaultBinding(Key.T);
		Shoot.AddDefaultBinding(Key.Y);
		ClassicAimLeft.AddDefaultBinding(Key.F);
		ClassicAimRight.AddDefaultBinding(Key.H);
		
		MenuUp.AddDefaultBinding(Key.T);
		MenuDown.AddDefaultBinding(Key.G);
		MenuLeft.AddDefaultBinding(Key.F);
		MenuRight.AddDefaultBinding(Key.H);
		Select.AddDefaultBinding(Key.Y);
		Back.AddDefaultBinding(Key.R);
		Menu1.AddDefaultBinding(Key.V);
		Menu2.AddDefaultBinding(Key.B);
		Pause.AddDefaultBinding(Key.Key5);
	}
}

public class Player2Actions : PlayerActions {
	protected override void InitDefaultBinding () {
		Thrust.AddDefaultBinding(Key.I);
		Shoot.AddDefaultBinding(Key.O);
		ClassicAimLeft.AddDefaultBinding(Key.J);
		ClassicAimRight.AddDefaultBinding(Key.L);
		
		MenuUp.AddDefaultBinding(Key.I);
		MenuDown.AddDefaultBinding(Key.K);
		MenuLeft.AddDefaultBinding(Key.J);
		MenuRight.AddDefaultBinding(Key.L);
		Select.AddDefaultBinding(Key.O);
		Back.AddDefaultBinding(Key.U);
		Menu1.AddDefaultBinding(Key.N);
		Menu2.AddDefaultBinding(Key.M);
		Pause.AddDefaultBinding(Key.Key8);
	}
}
/// <summary>
/// Player three uses the arrow cluster, and unlike the other layouts Shoot (DownArrow) and Select
/// (Return) are different keys, so DownArrow doubles as MenuDown instead.
/// </summary>
public class Player3Actions : PlayerActions {
	protected override void InitDefaultBinding () {
		Thrust.AddDefaultBinding(Key.UpArrow);
		Shoot.AddDefaultBinding(Key.DownArrow);
		ClassicAimLeft.AddDefaultBinding(Key.LeftArrow);
		ClassicAimRight.AddDefaultBinding(Key.RightArrow);
		
		MenuUp.AddDefaultBinding(Key.UpArrow);
		MenuDown.AddDefaultBinding(Key.DownArrow);
		MenuLeft.AddDefaultBinding(Key.LeftArrow);
		MenuRight.AddDefaultBinding(Key.RightArrow);
		Select.AddDefaultBinding(Key.Return);
		Back.AddDefaultBinding(Key.Backspace);
		Menu1.AddDefaultBinding(Key.Comma);
		Menu2.AddDefaultBinding(Key.Period);
		Pause.AddDefaultBinding(Key.RightShift);
	}
}
