/*
 * Holds the game's shared constants, lookup tables and enums in one static class. Many arrays are
 * indexed by player slot 0 to 3 or by preset index, so their order matters. Several fields are
 * built from other fields, and static initializers run in declaration order, so those fields must
 * stay below the fields they read. The keyboard and controller devices are created once when the
 * class initializes, and every reader shares those same instances. The frequency dictionaries hold
 * relative weights for random picks.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

/// <summary>
/// Contains all constant values and enums.
/// </summary>
public static class C
{
	#region Scrooge Specific

	/// <summary>
	/// The icon, prefab, colour, keyboard and PS4 controller arrays hold four entries each, one per
	/// slot up to MaxPlayers. DeviceManager also sizes its slot array from MaxPlayers.
	/// </summary>
	public const int MinPlayers = 2;
	public const int MaxPlayers = 4;

	public const float TriggerLeft = -1f;
	public const float TriggerRight = 1f;

	/// <summary>
	/// The order matches the preset index constants near the end of the class: Zoom 0, Sync 1, Void
	/// 2, Fade 3. NumPresets (4) equals this array's length.
	/// </summary>
	public static readonly string[] PresetNames = { "zoom", "sync", "void", "fade" };
	public static readonly string[] PlayerIcons = { "Circle", "Triangle", "Diamond", "Star" };
	public static readonly string[] GameScenes = { "GameScene", "GameScene", "GameScene", "GameScene" };
	public static readonly string[] PlayerPrefabs = { "TimePlayer", "PullPlayer", "ShirkPlayer", "DarkPlayer" };
	/// <summary>
	/// Indexed by finishing place, so place 1 reads "st", place 3 reads "rd" and place 4 reads
	/// "th". Index 0 is not a place, and only indices 0 to 4 exist.
	/// </summary>
	public static readonly string[] RankSuffixes = { "ZERO ISN'T A PLACE SILLYHEAD", "st", "nd", "rd", "th" };
	/// <summary>
	/// Indexed the same way as RankSuffixes: first place maps to 7, second to 4, third to 2 and
	/// fourth to 1.
	/// </summary>
	public static readonly int[] RankValues = { 0, 7, 4, 2, 1 };
	/// <summary>
	/// The front and back message arrays each have four entries, the same count as PresetNames, and
	/// are paired by index.
	/// </summary>
	public static readonly string[] IntroMessagesFront = { "if you shootthings get pretty tight", "if one thrustseveryone thrusts", "if you shootyou can see", "if you shoot someone you swap" };
	public static readonly string[] IntroMessagesBack = { "also: bodychecking it's pretty cool", "if one shootseveryone shoots", "but you give yourself awayso there's that", "mind the boostit's a doozy" };
    public static readonly string[] Names = { "reasonable chris", "braddington", "colinsworth", "durminum sanders", "greg", "the admiral", "ugh, steve...", "princess beady", "moonstar IV", "cameronetta", "lolette", "the shark", "one-eyed janet","quincy", "noodles", "sue", "the tickler", "mayoral candidate", "@dunewalker", "big sandy", "meatbag", "lady fistforheart", "time puncher", "bearman", "robot wizard", "kimmy the knife", "fingers", "leathernose", "tongueless ann", "s. chicken", "mouth beast", "justice machine", "eyelids mcgee", "cousin jess", "toothless mike", "shatterfist", "dicky", "beige charlie", "morton q. fiddle", "number three", "log", "mister bits", "miss stubs", "the sad one", "magnet kid", "agent teeth", "facehead", "dad", "sophistitron", "mom", "biz monkey", "the box king", "rhythmos", "just a rock", "backwards ear guy", "ryan the red", "old cat", "octohorse", "endless screaming", "so many ants", "borky the doggo", "porridge pouch", "chef fresh", "squeezle", "diaper child", "big guy", "smash", "nameless", "young cat", "granny eyes wide", "the summer breeze", "meticulo"};
    /// <summary>
    /// Integer division of the name count by MaxPlayers: 72 names divided by 4 gives 18, and any
    /// remainder is dropped. This field must stay below Names, or it would read a null array while
    /// the class initializes.
    /// </summary>
    public static readonly int NamesPerPlayer = Names.Length / MaxPlayers;
    /// <summary>
    /// Every entry contains the %player token exactly once, while WinDeclarationText entries
    /// contain none. The angle-bracket phrases are part of the literal text.
    /// </summary>
    public static readonly string[] WinFlavourText = { "thank goodness for %player", "%player has found meaning", "cherish this moment %player", "up top %player! (psyche)", "%player is so totally hot", "look at %player now <your ex-lover>", "%player needs food badly", "don't be a dink about it %player", "all aboard the dignity train %player", "%player is a true hero", "the power was in you all along %player", "%player will buy <food item> for all!", "%player must be using dark magicks", "%player! don't gloat (it's super uncool)", "%player clearly sleeps eight solid a night", "i bet %player eats a lot of veggies" ,"way to put yourself out there %player", "%player is one cold hard mother", "%player don't give a <expletive>" ,"wowee %player wow. ee.", "c'mon %player just soak it all in", "bathe in the glory %player"};
    public static readonly string[] WinDeclarationText = { "has won the match", "has survived the gauntlet", "has slain the dragon", "has triumphed", "has achieved a moral victory", "has climbed the mountain", "has opposite lost", "has done taught y'all", "has made up for past failures", "has not not won the match", "has seized the day", "has vanquished all life", "has tamed the wild beast", "has tasted the sweetest fruit", "has become a <gendered noun>", "has wrestled the lion", "has crossed the great chasm", "has ridden the bike to glory", "has danced the samba", "has conducted the lightning" ,"has ridden the unicycle", "has climbed the giant", "has <metaphor for winning>"};

	/// <summary>
	/// Components use Unity's 0 to 1 scale, so 0.58 is about 148 out of 255.
	/// </summary>
	public static readonly Color Green = new Color(0, 0.58f, 0.42f);
	public static readonly Color Yellow = new Color(0.89f, 0.67f, 0);
	public static readonly Color Orange = new Color(0.89f, 0.32f, 0);
	public static readonly Color Red = new Color(0.56f, 0.13f, 0.13f);

	/// <summary>
	/// Each pale colour is a lighter partner of the colour in the same position: green, yellow,
	/// orange, red.
	/// </summary>
	public static readonly Color PaleGreen = new Color(0.603f, 0.773f, 0.675f);
	public static readonly Color PaleYellow = new Color(0.898f, 0.804f, 0.533f);
	public static readonly Color PaleOrange = new Color(0.898f, 0.686f, 0.533f);
	public static readonly Color PaleRed = new Color(0.686f, 0.537f, 0.498f);

	/// <summary>
	/// Indexed by player slot. Color is a struct, so these arrays copy the colour values at
	/// initialization. They must stay below the colour fields, because a field read before its own
	/// initializer still holds the default all-zero Color.
	/// </summary>
	public static readonly Color[] PlayerColors = { Green, Yellow, Orange, Red };
	public static readonly Color[] PlayerSecondaryColors = { PaleGreen, PaleYellow, PaleOrange, PaleRed };
	/// <summary>
	/// Mixes Unity's built-in Color.green, Color.yellow and Color.red with this class's Orange.
	/// Only the third slot therefore shares its colour with PlayerColors.
	/// </summary>
	public static readonly Color[] ControllerColors = { Color.green, Color.yellow, Orange, Color.red };

	public const int RoundsToWin = 5;

	// Stages
	public const string StagePrefix = "Stage";
	/// <summary>
	/// NumStages below is derived from this array's length, so adding a name here raises the stage
	/// count. With three names it is 3.
	/// </summary>
	public static readonly string[] StageNames = { "the rift", "sector e", "the agency" };
	public static readonly int NumStages = StageNames.Length;
	// probabilitues for random sectors
	public static Dictionary<int, double> SectorFrequncies = new Dictionary<int,double>()
	{
		{ 0, 1 },
		{ 1, 1 },
		{ 2, 1 },
		{ 3, 1 }
	};

	/// <summary>
	/// These dictionaries are not readonly, so any code can change the weights for every later
	/// reader. As relative weights, SectorFrequncies gives each of its four sectors a quarter.
	/// These game type weights total 33: Preset and Fave get about 36% each, RuleUnlock about 18%
	/// and Chaos about 9%. Only four of GameType's ten values appear.
	/// </summary>
	public static Dictionary<C.GameType, double> GameTypeFrequencies = new Dictionary<C.GameType, double>()
	{
		{ GameType.Preset, 12 },
		{ GameType.Fave, 12 },
		{ GameType.RuleUnlock, 6 },
		{ GameType.Chaos, 3 }
	};

	//chaos
	//probabilities for number of rules to combine
	//given that there are RuleBook.ChaosRulesPerDifficulty easy, medium, and hard rules
	public static Dictionary<int, double> ChaosRuleNumberFrequencies = new Dictionary<int,double>()
	{
		{ 5, 25 },
		{ 6, 35 },
		{ 7, 20 },
		{ 8, 10 },
		{ 9, 5 },
		{ 10, 2.0 },
		{ 11, 1.5 },
		{ 12, 1 },
		{ 13, 0.5 }
	};

	// pacing
	public const float DefaultGrowthDelay = 1f;
	public const float MinGrowthDelay = 0.5f;

	// InControl
	public static readonly InputDevice Player0Keyboard = new UnityInputDevice(new Player0KeyboardProfile());
	/// <summary>
	/// Each keyboard device is a single shared instance. DeviceManager compares slots against these
	/// exact objects with == to tell that a slot still holds its keyboard fallback.
	/// </summary>
	public static readonly InputDevice Player1Keyboard = new UnityInputDevice(new Player1KeyboardProfile());
	public static readonly InputDevice Player2Keyboard = new UnityInputDevice(new Player2KeyboardProfile());
	public static readonly InputDevice Player3Keyboard = new UnityInputDevice(new Player3KeyboardProfile());
    
    /// <summary>
    /// The controller number runs from 0 to 3, while the name string runs from Player1 to Player4,
    /// one higher than the field's suffix.
    /// </summary>
    public static readonly InputDevice Player0PS4Controller = new UnityInputDevice(new PlayStation4Profile(), 0, "Player1");
    public static readonly InputDevice Player1PS4Controller = new UnityInputDevice(new PlayStation4Profile(), 1, "Player2");
    public static readonly InputDevice Player2PS4Controller = new UnityInputDevice(new PlayStation4Profile(), 2, "Player3");
    public static readonly InputDevice Player3PS4Controller = new UnityInputDevice(new PlayStation4Profile(), 3, "Player4");
	/// <summary>
	/// These arrays copy references from the fields above, so they must stay below them; otherwise
	/// they would hold nulls.
	/// </summary>
	public static readonly InputDevice[] PlayerKeyboards = { Player0Keyboard, Player1Keyboard, Player2Keyboard, Player3Keyboard };
	public static readonly InputDevice[] PlayerPS4Controllers = { Player0PS4Controller, Player1PS4Controller, Player2PS4Controller, Player3PS4Controller };

	// unlocks
	public const string UnlockTypeMenu = "menu";
	public const string UnlockTypeRule = "rule";
	public const string UnlockTypeSector = "sector";
	public const string UnlockMethodGamesPlayed = "gamesPlayed";
	public const string UnlockMethodAllPresets = "allPresetsPlayed";

	#endregion

	#region Game Jame Kit
    public enum AimStyle { Modern, Classic }
	public const float ThreeSixtyDegrees = 360f;
	/// <summary>
	/// The last member counts the ones before it: NumBulletTypes is 2. NumObstacleTypes (2) and
	/// NumActions (4) work the same way in their enums.
	/// </summary>
	public enum BulletType { Deadly, Bouncy, NumBulletTypes }
	public enum BulletCollisionResponse { Die, Stun, Knockback, Teleport }
	public enum CreditType { Company, SectionHeading, Ship, Pill, BabyShip, OMDC }
	/// <summary>
	/// FullScreenWidth (1920) is wider than ScreenWidth (1440). The half values come from
	/// ScreenWidth and ScreenHeight (1440 / 2 = 720, 1080 / 2 = 540), not from FullScreenWidth.
	/// </summary>
	public const float FullScreenWidth = 1920;
	public const float HalfScreenHeight = 540;
	public const float HalfScreenWidth = 720;
	/// <summary>
	/// None is -1, so the first real action, ChangeToPreset, is 0. GameMode sets None to -2 and
	/// Infinite to -1, leaving Standard through Randomized at 0 to 4.
	/// </summary>
	public enum GameAction { None = -1, ChangeToPreset, ChangeToParty, ChangeToFave, ReturnToCustom, ChangeToChaos, ChangeToSector }
	public enum GameMode { None = -2, Infinite = -1, Standard = 0, Timed = 1, Survival = 2, Deathmatch = 3, Randomized = 4 }
	/// <summary>
	/// No values are given here, so None is 0 and Preset is 1, unlike the enums around it.
	/// </summary>
	public enum GameType { None, Preset, Party, Chaos, Custom, RuleUnlock, StageUnlock, Fave, Demo, FestivalDemo }
	/// <summary>
	/// None = -1 again starts Thrust at 0, so MenuRight ends at 13.
	/// </summary>
	public enum InputActions { None = -1, Thrust, Shoot, ModernAim, ClassicAimL, ClassicAimR, Select, Back, Menu1, Menu2, Pause, MenuUp, MenuDown, MenuLeft, MenuRight }
	public enum MainMenu { Top, Custom }
	public enum ObstacleType { Deadly, Bouncy, NumObstacleTypes }
	public enum PlayerActions { ActionLeft, ActionRight, ActionA, ActionX, NumActions }
	public enum PlayerCollisionResponse { Die, Knockback }
	/// <summary>
	/// Preset indices in PresetNames order. Zoom = 0 is declared further down, at the end of the
	/// region.
	/// </summary>
	public const int Sync = 1;
	public const int Void = 2;
	public const int Fade = 3;	
	public const int NumPresets = 4;
	public const float Friction = 0.015406381f;
	public const float ScreenWidth = 1440f;
	public const float ScreenHeight = 1080f;
	/// <summary>
	/// One sixtieth of a second, stored as a float.
	/// </summary>
	public const float SixtyFPS = 0.0166666675f;
	public const int Zoom = 0;

	public const float TimeMod = 0.016566f;



	#endregion
}
