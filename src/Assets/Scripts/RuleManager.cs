/*
 * Builds and stores the rulesets for matches from rule data loaded as XML. Awake sorts rule groups
 * into mandatory and optional, derives default and non-default rule lists, then seeds the bags and
 * chaos weight table, so that call order must hold. Rulesets come from several places: a weighted
 * generator with danger checks, a party picker that draws a game type and then a preset, fave,
 * unlock preset or chaos set, and a player-built custom set. Four fave slots persist as rule
 * signals in a binary file that is loaded on enable and rewritten after every fave change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class RuleManager : Singleton<RuleManager>
{
	/// <summary>
	/// Written first in the faves file and compared on read; a file whose first int differs is
	/// ignored entirely.
	/// </summary>
	private const int FavesFileMarker = 0x46415645;

	private string faveDataPath = string.Empty;
	/// <summary>
	/// Appended to the faves file name; with it empty the file is "faves.dat" under the persistent
	/// data path.
	/// </summary>
	private string user = string.Empty;
	
	private RuleDataContainer ruleContainer;
	private List<RuleGroupData> mandatoryRuleGroups;
	private List<RuleGroupData> optionalRuleGroups;
	private List<RuleData> defaultRules;
	private List<RuleData> nonDefaultRules;
	private List<RuleData> exemptRules;
	private List<RuleData> customRuleset;
	
	/// <summary>
	/// Set by IsValidRuleset to the last impossible combination that had no exception present, or
	/// null when the checked set passed.
	/// </summary>
	private ImpossibleRulesetData	lastImpossibleRuleset;
	
	/// <summary>
	/// Four fave slots, indexed 0 to 3; an empty list means an unused slot.
	/// </summary>
	private List<RuleData>[] faves;  
	
	private List<List<RuleData>> partyRulesets;
	private UnlockManager	unlockManager;
	
	private BagRandomizer<C.GameType>	partyBag;
	private BagRandomizer<List<RuleData>> presetBag;
	private BagRandomizer<List<RuleData>> faveBag;
	private BagRandomizer<List<RuleData>> unlockBag;
	private BagRandomizer<RuleData>		chaosCoreRuleBag;
	private BagRandomizer<int>			chaosNumRulesBag;
	/// <summary>
	/// Chaos pick weights for every non-mandatory default and every non-default rule; picked rules
	/// lose weight and ReplenishWeightTable restores them.
	/// </summary>
	private Dictionary<RuleData, float>	chaosRuleWeightTable;
	
	public const float MinDanger = 6.0f;
    public const float MaxDanger = 10.0f;


    public delegate void RuleAction(RuleData rule);

    //---------------------------------------------------------------
    //  Event Handlers
    //---------------------------------------------------------------
    public RuleAction OnInvalidRuleAddAttempt;

    //---------------------------------------------------------------
    //
    //  MonoBehaviour
    //
    //---------------------------------------------------------------

    void Awake()
    {
		// Expects a TextAsset at Resources/Data/rules; the rule container is parsed from its text.
		TextAsset xmlfile = (TextAsset)Resources.Load ("Data/rules") as TextAsset;
		ruleContainer = RuleDataContainer.Load(xmlfile.text);
		
		mandatoryRuleGroups = new List<RuleGroupData>();
		optionalRuleGroups = new List<RuleGroupData>();
		exemptRules = new List<RuleData>();
		customRuleset = new List<RuleData>();
		defaultRules = new List<RuleData>();
		nonDefaultRules = new List<RuleData>();
		partyRulesets = new List<List<RuleData>>();
		partyBag = new BagRandomizer<C.GameType>(64);
		presetBag = new BagRandomizer<List<RuleData>>(4);
		faveBag = new BagRandomizer<List<RuleData>>(4);
		unlockBag = new BagRandomizer<List<RuleData>>(5);
		
		chaosCoreRuleBag = new BagRandomizer<RuleData>(7);
		// Entries here are weighted in parts of 10000 by RefreshChaosNumRulesBag.
		chaosNumRulesBag = new BagRandomizer<int>(88000);
		chaosRuleWeightTable = new Dictionary<RuleData, float>();
		
		// Fixed at four slots; SaveFaves and RefreshFaveBag both rely on this length.
		faves = new List<RuleData>[4];
		for(int i = 0; i < faves.Length; i++)
		{
			faves[i] = new List<RuleData>();	
		}
		
		unlockManager = Singleton<UnlockManager>.Instance;
		
		// Order matters: default rules need the sorted mandatory groups, non-default rules need
		// the default list, and both the party bags and weight table read those lists.
		SortRuleGroups();
		InitDefaultRules();
		InitNonDefaultRules();
		InitPartyBags();
		
		InitWeightTable();
    }

    void InitPartyBags()
    {
		// Runs before OnEnable loads faves, so NumFaves is 0 here and the Fave game type gets
		// weight 0 until RefreshPartyBags is called again.
		RefreshPartyBags();
		RefreshChaosBags();
		// Only presets 0 to 3 go in the preset bag; presets from 4 up are unlock presets and feed
		// the unlock bag instead.
		for(int i = 0; i < 4; i++)
		{
			presetBag.Add(GetPresetRuleset(i), 1);
		}
    }
	
	void InitWeightTable()
	{
		for(int i = 0; i < defaultRules.Count; i++)
		{
			// Mandatory defaults stay out of chaos picking; non-default rules from mandatory
			// groups are still added and are filtered out at pick time.
			if(!IsRuleMandatory(defaultRules[i]))
				chaosRuleWeightTable.Add(defaultRules[i], 100.0f);
		}
		
		for(int i = 0; i < nonDefaultRules.Count; i++)
		{
			chaosRuleWeightTable.Add(nonDefaultRules[i], 100.0f);
		}
	}
	
	void ReplenishWeightTable()
	{
		// Keys are copied to a list first because assigning values while enumerating the
		// dictionary's key collection would invalidate that enumerator.
		foreach(RuleData key in new List<RuleData>(chaosRuleWeightTable.Keys))
		{
			// A weight falls below 1 after four quarterings (100, 25, 6.25, 1.5625, 0.39), so a
			// rule can be picked four times before being reset to 100.
			if(chaosRuleWeightTable[key] < 1.0f)
				chaosRuleWeightTable[key] = 100.0f;
		}
	}
	
	//---------------------------------------------------------------
    //
    //  Bag Randomizer operations
    //
    //---------------------------------------------------------------
	
	public void RefreshChaosBags()
	{
		RefreshChaosNumRulesBag();
		RefreshChaosCoreRuleBag();
	}
	
	void RefreshChaosNumRulesBag()
	{
		chaosNumRulesBag.Clear();

		// Each rule unlock raises the largest rule count chaos may pick by one.
		int cap = 8 + unlockManager.GetNumberOfRuleUnlocks();
		
		double weightTotal = 0.0;
		
		// The total is summed over all entries, including those above the cap, so the kept weights
		// sum to less than 10000.
		foreach(KeyValuePair<int, double> entry in C.ChaosRuleNumberFrequencies)
		{
			weightTotal += entry.Value;
		}
		
		foreach(KeyValuePair<int, double> entry in C.ChaosRuleNumberFrequencies)
		{
			if(entry.Key <= cap)
			{
				// Normalises a frequency to parts of 10000, truncated by the int cast. With
				// frequencies {3:2, 5:6, 10:2} and a cap of 8, count 3 gets 2000, count 5 gets
				// 6000 and count 10 is skipped.
				double weight = (entry.Value / weightTotal) * 10000;
				chaosNumRulesBag.Add(entry.Key, (int)weight);
			}
		}
	   
	}
	
	void RefreshChaosCoreRuleBag()
	{
		chaosCoreRuleBag.Clear();
		// The four base core rules are always present; two more join only once unlocked, so
		// refresh this after an unlock.
		chaosCoreRuleBag.Add(GetRuleBySignal("zoom walls"),1);
		chaosCoreRuleBag.Add(GetRuleBySignal("holes"),1);
		chaosCoreRuleBag.Add(GetRuleBySignal("sync shot"),1);
		chaosCoreRuleBag.Add(GetRuleBySignal("stealth"),1);
		if(unlockManager.IsRuleUnlocked("reflectors"))
			chaosCoreRuleBag.Add(GetRuleBySignal("reflectors"),1);
		if(unlockManager.IsRuleUnlocked("sticky lines"))
			chaosCoreRuleBag.Add(GetRuleBySignal("sticky lines"),1);
		
	}
	
	//---------------------------------------------------------------
    //
    //  Fave Ruleset Setup operations
    //
    //---------------------------------------------------------------
	public void AssignCustomAsFave(int index)
	{
		// Indexes at or past four are ignored but the faves are still saved; the custom list is
		// copied so later edits to it leave the fave alone.
		if(index < faves.Length)
		{
			faves[index] = new List<RuleData>(customRuleset);	
		}
		SaveFaves();
	}
	
	void OnEnable ()
    {
        // The path is built once, so changing user after the first enable has no effect on it.
        if (faveDataPath == string.Empty)
        {
            faveDataPath = Application.persistentDataPath + "/faves" + user + ".dat";
        }
        // Unity calls OnEnable after Awake, so the rule container is loaded before stored signals
        // are resolved to rules.
        LoadFaves();
    }

    
    void SaveFaves()
    {
		FileStream file = null;

        // FileMode.Create truncates any existing file, so the whole fave set is rewritten each
        // time.
        file = File.Open (faveDataPath, FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file);
        
        FavesData data = new FavesData();
		
        data.faves = new string[4][];
		for(int i = 0; i < data.faves.Length; i++)
		{
			string[] rs = null;
			// A null slot is kept as null so WriteFavesData can mark it with a count of -1.
			if(faves[i] != null)
			{
				rs = new string[faves[i].Count];
				for(int j = 0; j < rs.Length; j++)
				{
					// Only signals are stored; LoadFaves resolves them back to rules through
					// GetRuleBySignal.
					rs[j] = faves[i][j].Signal;
				}
			}
			else
			{
				rs = null; 	
			}
			
			data.faves[i] = rs;
		}
        
        WriteFavesData(writer, data);
        writer.Flush();
        file.Close();
    }
    
    void WriteFavesData(BinaryWriter writer, FavesData data)
    {
		// Layout: marker int, slot count int, then per slot either -1 for null or a count followed
		// by that many length-prefixed strings.
		writer.Write(FavesFileMarker);
		writer.Write(data.faves.Length);
		for(int i = 0; i < data.faves.Length; i++)
		{
			if(data.faves[i] == null)
			{
				writer.Write(-1);
				continue;
			}
			
			writer.Write(data.faves[i].Length);
			for(int j = 0; j < data.faves[i].Length; j++)
			{
				// A null signal is written as an empty string so the reader's per-slot count stays
				// in step with the strings.
				writer.Write(data.faves[i][j] ?? string.Empty);
			}
		}
    }
    
    FavesData ReadFavesData(BinaryReader reader)
    {
		// Files shorter than four bytes or with a different leading marker yield null, which
		// LoadFaves treats as nothing to load.
		if(reader.BaseStream.Length < 4 || reader.ReadInt32() != FavesFileMarker)
			return null;
		
		FavesData data = new FavesData();
		data.faves = new string[reader.ReadInt32()][];
		for(int i = 0; i < data.faves.Length; i++)
		{
			int count = reader.ReadInt32();
			// A negative count marks a null slot, left as null in the array.
			if(count < 0)
				continue;
			
			data.faves[i] = new string[count];
			for(int j = 0; j < count; j++)
			{
				data.faves[i][j] = reader.ReadString();
			}
		}
		
		return data;
    }
    
    void LoadFaves()
    {
        if(File.Exists(faveDataPath))
        {
            // The stream is closed before the data is applied, so a failure in rule lookup leaves
            // no open handle.
            FileStream file = File.Open(faveDataPath, FileMode.Open);
            BinaryReader reader = new BinaryReader(file);
            FavesData data = ReadFavesData(reader);
            
			file.Close();
			
			if(data == null)
				return;
			
			for(int i = 0; i < data.faves.Length; i++)
			{
				List<RuleData> fr = null; 	
				if(data.faves[i] != null)
				{
					fr = new List<RuleData>();
					for(int j = 0; j < data.faves[i].Length; j++)
					{
						// A signal that no longer matches any rule adds null to the slot rather
						// than being skipped.
						fr.Add(GetRuleBySignal(data.faves[i][j]));	
					}
				}
				
				// Slots are matched by position; a slot stored as null becomes null here instead
				// of an empty list.
				faves[i] = fr;
			}
        }
    }
    
    public void EraseFave(int faveIndex)
    {
		// Clearing rather than replacing keeps the slot non-null, which IsFaveSlotEmpty requires.
		if(faveIndex < faves.Length)
			faves[faveIndex].Clear();
		
		SaveFaves();
    }
    
    public void EraseAllFaves()
    {
		for(int i = 0; i < faves.Length; i++)
		{
			faves[i].Clear();
		}
		
		SaveFaves();
		
		Debug.Log("Fave Data Cleared!");
    }

    //---------------------------------------------------------------
    //
    //  MonoBehaviour
    //
    //---------------------------------------------------------------
    public void Update()
    {
	    
    }

    

    

    #region Initialization operations

    void SortRuleGroups()
    {
        // Each group goes to exactly one list by its mandatory flag; order within each list
        // follows the container.
        int numRuleGroups = ruleContainer.NumRuleGroups;
        for (int ri = 0; ri < numRuleGroups; ri++)
        {
            RuleGroupData ruleGroup = ruleContainer.GetRuleGroupData(ri);
            if (ruleGroup.IsMandatory)
            {
                mandatoryRuleGroups.Add(ruleGroup);
            }
            else
            {
                optionalRuleGroups.Add(ruleGroup);
            }
        }
    }

    // The first rule of each mandatory rule group is its default.
    void InitDefaultRules()
    {
        int numMandatoryRuleGroups = mandatoryRuleGroups.Count;
        for (int rgi = 0; rgi < numMandatoryRuleGroups; rgi++)
        {
            RuleGroupData ruleGroup = mandatoryRuleGroups[rgi];

            // Assumes each mandatory group has at least one rule.
            RuleData defaultRule = ruleGroup.rules[0];
            defaultRules.Add(defaultRule);
        }
    }

    void InitNonDefaultRules()
    {
        int numMandatoryRuleGroups = mandatoryRuleGroups.Count;
        int numOptionalRuleGroups = optionalRuleGroups.Count;
        for (int mandatoryRuleGroupId = 0;
             mandatoryRuleGroupId < numMandatoryRuleGroups;
             mandatoryRuleGroupId++)
        {
            RuleGroupData ruleGroup = mandatoryRuleGroups[mandatoryRuleGroupId];
            
            int numRules = ruleGroup.NumRules;
            for (int ri = 0; ri < numRules; ri++)
            {
                // Skipping defaults leaves exactly the non-first rules of mandatory groups, plus
                // optional group rules unless they also head a mandatory group.
                if (defaultRules.Contains(ruleGroup.rules[ri]))
                continue;

                nonDefaultRules.Add(ruleGroup.rules[ri]);
            }
        }

        for (int optionalRuleGroupId = 0;
             optionalRuleGroupId < optionalRuleGroups.Count;
             optionalRuleGroupId++)
        {
            RuleGroupData ruleGroup = optionalRuleGroups[optionalRuleGroupId];

            int numRules = ruleGroup.NumRules;
            for (int ri = 0; ri < numRules; ri++)
            {
                if(defaultRules.Contains(ruleGroup.rules[ri]))
                    continue;

                nonDefaultRules.Add(ruleGroup.rules[ri]);
            }
        }
    }
                                     
    #endregion

    #region Generating loop operations
    public void ResetExemptRules()
    {
		exemptRules.Clear();	
    }
    
    public void ResetCustomRuleset()
    {
		customRuleset.Clear();
    }
    
    public List<RuleData> GetPresetRuleset(int index)
    {
		// Returns null for an out-of-range index, which callers such as RefreshUnlockBag test for.
		if(index < 0 || index >= ruleContainer.NumPresets)
			return null;
			
		List<RuleRef> refs = ruleContainer.presetData[index].RuleRefs;
		int cnt = ruleContainer.NumRules;
		List<RuleData> preset = new List<RuleData>();
		for(int i = 0; i < refs.Count; i++)
		{
			// Each reference resolves to the first rule with that signal; a reference that matches
			// no rule is dropped, so the result can be shorter than the preset data.
			for(int j = 0; j < cnt; j++)
			{
				RuleData rule = ruleContainer.GetRuleData(j);
				if(rule.Signal == refs[i].Name)
				{
					preset.Add(rule);
					break;
				}
			}
		}
		
		return preset;
    }

    #endregion

    #region RuleGenerator
    
    public List<RuleData> GenerateRuleset()
    {
        List<RuleData> ruleset = new List<RuleData>();
		
		// Regenerates from scratch until the product danger from CheckDangerValue reaches 1, so a
		// set whose danger sum or any DangerMod is 0 is thrown away.
		do
		{
			ruleset.Clear();

			// Mandatory rules go first so ValidateRuleset and CorrectRule can swap them within
			// their group.
			AddMandatoryRules(ref ruleset);
			AddOptionalRules(ref ruleset);
			ValidateRuleset(ref ruleset);
		}while(CheckDangerValue(ruleset) < 1.0f);

		return ruleset;
    }
	
	//-----------------------------------------------
	//GENERATE PARTY RULESET
	//-----------------------------------------------
	
	public List<RuleData> GetPartyRuleset()
	{
		// Game types without a case leave the result null.
		C.GameType type = partyBag.Next();
		List<RuleData> ruleset = null;
		
		switch(type)
		{
			case C.GameType.Preset:
				ruleset = presetBag.Next();
				break;
				
			case C.GameType.Fave:
				ruleset = faveBag.Next();
				break;
				
			case C.GameType.RuleUnlock:
				ruleset = unlockBag.Next();
				break;
				
			case C.GameType.Chaos:
				ruleset = GenerateChaosRuleset();
				break;
					
		}
		
		return ruleset;
	}
	
	public void RefreshPartyBags()
	{
		RefreshPartyGameTypes();
		RefreshFaveBag();
		RefreshUnlockBag();
	}
	
	void RefreshPartyGameTypes()
	{
		partyBag.Clear();
		// Every game type is added even with weight 0, keeping the bag's entries aligned with the
		// frequency table.
		foreach(KeyValuePair<C.GameType, double> entry in C.GameTypeFrequencies)
		{
			int weight = 0;
			switch(entry.Key)
			{
			case C.GameType.Fave:
				if(NumFaves > 0)
					weight = (int)(entry.Value * ((float)NumFaves/ (float)faves.Length));
				break;
			case C.GameType.RuleUnlock:
				if(unlockManager.GetNumberOfRuleUnlocks() > 0)
					weight = (int)entry.Value;
				break;
			default:
				weight = (int)entry.Value;
				break;
			}
			partyBag.Add(entry.Key, weight);
		}
	}
	
	void RefreshFaveBag()
	{
		faveBag.Clear();
		for(int i = 0; i < faves.Length; i++)
		{
			// Only non-empty slots go in, so faveBag is empty when no faves exist; the Fave type
			// then has weight 0.
			if(!IsFaveSlotEmpty(i))
			{
				faveBag.Add(faves[i], 1);
			}
		}
	}
	
	void RefreshUnlockBag()
	{
		unlockBag.Clear();
		for(int i = 0; i < unlockManager.GetNumberOfRuleUnlocks(); i++)
		{
			// Unlock presets start at index 4, one per unlock; indexes past the available presets
			// return null and are skipped.
			List<RuleData> preset = GetPresetRuleset(4 + i);
			if(preset != null)
				unlockBag.Add(preset, 1);
		}
	}
	
	void PopulatePartyRulesets()
	{
		// Appends without clearing; call ClearPartyRuleset first to avoid duplicates. Faves are
		// added by reference, not copied.
		for(int i = 0; i < 4; i++)
		{
			partyRulesets.Add(GetPresetRuleset(i));
		}	
		
		for(int i = 0; i < faves.Length; i++)
		{
			if(IsFaveSlotEmpty(i)) continue;
			
			partyRulesets.Add(faves[i]);
		}
		
		int num = unlockManager.GetNumberOfRuleUnlocks();
		for(int i = 0; i < num; i++)
		{
			partyRulesets.Add(GetPresetRuleset(4 + i));
		}
	}
	
	public void ClearPartyRuleset()
	{
		partyRulesets.Clear();	
	}
	
	//---------------------
	//CHAOS RULE GENERATION
	//---------------------
	public List<RuleData> GenerateChaosRuleset()
	{
		
		List<RuleData> ruleset = new List<RuleData>();
		
		
		// The core rule decides which dependencies, exclusions and bullet, wall and collision odds
		// apply.
		RuleData coreRule = chaosCoreRuleBag.Next();
		List<RuleData> exclusions = new List<RuleData>();
		List<RuleData> deps = GetDependencies(coreRule, ref exclusions);
		
		
		int numRules;
		numRules = chaosNumRulesBag.Next();
		// Computed but not read again in this method.
		int unlocksRemaining = unlockManager.TotalRuleUnlocks - unlockManager.GetNumberOfRuleUnlocks();
		
		List<RuleData> weightKeys = new List<RuleData>();
		Dictionary<RuleData, float> weightMap = new Dictionary<RuleData, float>();
		
		
		// Restores exhausted weights before this draw so every table rule has a weight of at least
		// 1.
		ReplenishWeightTable();
		
		//copy keys into sortable list
		foreach(KeyValuePair<RuleData, float> entry in chaosRuleWeightTable)
		{
			weightKeys.Add(entry.Key);
		}
		
		ruleset.Add(coreRule);
		
		for(int i = 0; i < deps.Count; i++)
			ruleset.Add(deps[i]);
		
		// Each of these three checks ensures exactly one rule from a pair when neither is present
		// yet; dependencies (such as deadly walls for zoom walls) already satisfy a pair and skip
		// the roll.
		if(!ruleset.Contains(GetRuleBySignal("deadly bullet")) && !ruleset.Contains(GetRuleBySignal("bounce bullet")))
		{
			ruleset.Add(GetChaosBulletType(coreRule));	
		}
		
		if(!ruleset.Contains(GetRuleBySignal("deadly walls")) && !ruleset.Contains(GetRuleBySignal("bounce walls")))
		{
			ruleset.Add(GetChaosWallType(coreRule));	
		}
		
		if(!ruleset.Contains(GetRuleBySignal("naked")) && !ruleset.Contains(GetRuleBySignal("shielded")))
		{
			ruleset.Add(GetChaosPlayerCollisionType(coreRule));	
		}
		
		// With bounce bullets and no holes, bounce walls forces holes; otherwise about half the
		// time zoom walls is added (if absent) and otherwise holes.
		if(ruleset.Contains(GetRuleBySignal("bounce bullet")) && !ruleset.Contains(GetRuleBySignal("holes")))
		{
			if(ruleset.Contains(GetRuleBySignal("bounce walls")))
			{
				ruleset.Add(GetRuleBySignal("holes"));
			}
			else
			{
				// Float Random.Range includes both ends, so this draws from 1 to 100.
				float songSelector = UnityEngine.Random.Range((float)1, (float)100);
				if(songSelector < 50.0f)
				{
					if(!ruleset.Contains(GetRuleBySignal("zoom walls"))) ruleset.Add (GetRuleBySignal ("zoom walls"));
				}
				else
				{
					ruleset.Add (GetRuleBySignal ("holes"));
				}
			}
		}
		
		// The remaining count is the drawn total minus rules already placed; if forced rules meet
		// or exceed it, no extra rules are added.
		numRules -= ruleset.Count;
		while(numRules > 0)
		{
			RuleData chosenRule = null;
			float target = 0.0f;
			float totalWeight = 0.0f;
			weightMap.Clear();
			
			for(int i = 0; i < weightKeys.Count; i++)
			{
				// Builds cumulative weights in key order: weights 100, 25, 100 give thresholds
				// 100, 125, 225, and a target of 110 selects the second key.
				totalWeight += chaosRuleWeightTable[weightKeys[i]];
				weightMap.Add(weightKeys[i], totalWeight);
			}
			
			target = UnityEngine.Random.Range((float)1, (float)totalWeight);
			
			foreach(KeyValuePair<RuleData, float> entry in weightMap)
			{
				if(target <= entry.Value)
				{
					chosenRule = entry.Key;
					break;
				}
			}
			
			// Mandatory rules and locked rules not yet unlocked are refused, as are duplicates and
			// exclusions; a refused pick still costs nothing from numRules.
			if(!IsRuleMandatory(chosenRule) && (!chosenRule.Locked || unlockManager.IsRuleUnlocked(chosenRule.Signal)))
			{
				if(!ruleset.Contains(chosenRule) && !exclusions.Contains(chosenRule))
				{
					ruleset.Add(chosenRule);
					// Quartering makes an accepted rule less likely in later chaos sets until
					// ReplenishWeightTable resets it.
					chaosRuleWeightTable[chosenRule] *= 0.25f;
					numRules--;
				}
			}
			
			// Each key is tried at most once per call, accepted or not, so the loop ends when the
			// count is met or keys run out.
			weightKeys.Remove(chosenRule);
			
			if(weightKeys.Count == 0)
				break;
		}
		
		return ruleset;
	}
	
	RuleData GetChaosBulletType(RuleData coreRule)
	{
		// The seed runs from 1 to 100, so "seed < 75" yields the first option roughly 74% of the
		// time; each case sets its own odds for the given core rule.
		float seed = UnityEngine.Random.Range((float)1, (float)100);
		switch(coreRule.Signal)
		{
			case "zoom walls":
				if(seed < 75)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
			
			case "holes":
				if(seed < 60)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
			
			case "sync shot":
				if(seed < 75)
					return GetRuleBySignal("deadly bullet");
				else
					return GetRuleBySignal("bounce bullet");
			
			case "stealth":
				if(seed < 50)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
			
			case "reflectors":
				if(seed < 75)
					return GetRuleBySignal("deadly bullet");
				else
					return GetRuleBySignal("bounce bullet");
			
			case "sticky lines":
				if(seed < 50)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
			
			case "clones":
				if(seed < 50)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
			
			default:
				if(seed < 50)
					return GetRuleBySignal("bounce bullet");
				else
					return GetRuleBySignal("deadly bullet");
				
		}
	}
	
	RuleData GetChaosWallType(RuleData coreRule)
	{
		// Same scheme as GetChaosBulletType but choosing between bounce walls and deadly walls.
		float seed = UnityEngine.Random.Range((float)1, (float)100);
		switch(coreRule.Signal)
		{
			case "holes":
				if(seed < 60)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			case "sync shot":
				if(seed < 50)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			case "stealth":
				if(seed < 75)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			case "reflectors":
				if(seed < 50)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			case "sticky lines":
				if(seed < 50)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			case "clones":
				if(seed < 75)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
			
			default:
				if(seed < 50)
					return GetRuleBySignal("bounce walls");
				else
					return GetRuleBySignal("deadly walls");
				
		}
	}
	
	RuleData GetChaosPlayerCollisionType(RuleData coreRule)
	{
		// Same scheme choosing shielded or naked; only stealth uses the higher 85 threshold.
		float seed = UnityEngine.Random.Range((float)1, (float)100);
		switch(coreRule.Signal)
		{
			case "zoom walls":
				//add shield, naked 
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "holes":
				//add shield, naked 
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "sync shot":
				//add shield, naked 
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "stealth":
				//add shield, naked (- light)
				if(seed < 85)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "reflectors":
				//add shield, naked 
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "sticky lines":
				//add shield, naked 
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			case "clones":
				//add shield, naked
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
			
			default:
				if(seed < 75)
					return GetRuleBySignal("shielded");
				else
					return GetRuleBySignal("naked");
				
		}
	}
	
	List<RuleData> GetDependencies(RuleData rule, ref List<RuleData> exclusions)
	{
		List<RuleData> dependencies = new List<RuleData>();
		
		float chance = 0.0f;
		
		// Zoom walls always requires deadly walls. Stealth rolls 1 to 100: below 15 adds bounce
		// walls, 15 to below 75 adds bounce walls and shielded, 75 to below 90 adds shielded, and
		// the rest forbids holes through the exclusions list.
		switch(rule.Signal)
		{
			case "zoom walls":
				dependencies.Add(GetRuleBySignal("deadly walls"));
				
				break;
				
			case "stealth":
				chance = UnityEngine.Random.Range((float)1, (float)100);
				if(chance < 15)
				{
					dependencies.Add(GetRuleBySignal("bounce walls"));
				}
				else if(chance < 75)
				{
					dependencies.Add(GetRuleBySignal("bounce walls"));
					dependencies.Add(GetRuleBySignal("shielded"));
				}
				else if(chance < 90)
				{
					dependencies.Add(GetRuleBySignal("shielded"));
				}
				else
				{
					exclusions.Add(GetRuleBySignal("holes"));
				}
			break;
			
			default:
			break;
		}
		
		return dependencies;
	}
	
	
	
	public List<RuleData> GetChaosRuleset(int numRules)
	{
		// Starts from a copy of the defaults so the stored default list is not modified by
		// AddRandomRules.
		List<RuleData> ruleset = new List<RuleData>(defaultRules);

		AddRandomRules(ref ruleset, numRules);

		return ruleset;
	}
	
	//Assumes Default Ruleset Already Exists and does not duplicate rules
    void AddRandomRules(ref List<RuleData> ruleset, int numRules)
    {
		// Candidates are built on a copy so the caller's list is only replaced once a valid
		// combination is found.
		List<RuleData> ruleChecker = new List<RuleData>(ruleset);	
		bool ruleValidityFlag = false;
		do
		{
	        List<RuleData> fullList = new List<RuleData>(nonDefaultRules);
	        
			for(int i = 0; i < fullList.Count; i++)
			{
				
				// Removes locked rules that are not unlocked; the index steps back so the element
				// shifted into this slot is not skipped.
				if(fullList[i].Locked && !unlockManager.IsRuleUnlocked(fullList[i].Signal))
				{
					fullList.RemoveAt(i);
					i--;	
				}
			}
			
			// Drops random candidates until at most numRules remain; with fewer eligible rules
			// than numRules, all are kept.
			while(fullList.Count > numRules)
			{
				int optionalIndex = UnityEngine.Random.Range(0, fullList.Count);
				fullList.RemoveAt(optionalIndex);
			}
			
			for(int i = 0; i < fullList.Count; i++)
			{
				// A candidate replaces the default of its own group, so each group keeps a single
				// rule.
				RuleData d = ExcludesDefault(fullList[i]);
				if( d != null)
				{
					ruleChecker.Remove(d);
				}
				ruleChecker.Add(fullList[i]);
			}
			
			// On failure the whole draw is redone from the original ruleset; the loop repeats
			// until IsValidRuleset passes.
			if(!IsValidRuleset(ruleChecker))
			{
				ruleChecker = new List<RuleData>(ruleset);
				ruleValidityFlag = false;
			}
			else
			{
				ruleValidityFlag = true;
			}
		}while(!ruleValidityFlag);
		
		// Copies into the caller's list in place so the ref list instance is kept.
		ruleset.Clear();
		for(int i = 0; i < ruleChecker.Count; i++)
		{
			ruleset.Add(ruleChecker[i]);	
		}
    }
	
	RuleData ExcludesDefault(RuleData rule)
	{
		int cnt = defaultRules.Count;
		for(int i = 0; i < cnt; i++)
		{
			// Matches by group, so any rule sharing a group with a default returns that default,
			// including the default itself.
			if(rule.Group == defaultRules[i].Group)
			{
				return defaultRules[i];		
			}
		}
		
		return null;
	}
	
    // Add rules that can't be omitted likely because of tile set
    // still need to check danger ratios so that the rule set
    // isn't too easy or too hard
    //
    // NOTE: must be called first in the generator
    void AddMandatoryRules(ref List<RuleData> ruleset)
    {
        // Pick one weighted rule out of each mandatory rule group
        int numMandatoryRuleGroups = mandatoryRuleGroups.Count;
        // Weighted wheel per group: weights 3, 1, 2 give cumulative 3, 4, 6; the int draw covers 1
        // to 6, so a roll of 4 picks the second rule.
        for (int rgi = 0; rgi < numMandatoryRuleGroups; rgi++)
        {
            RuleGroupData ruleGroup = mandatoryRuleGroups[rgi];

            int numRules = ruleGroup.NumRules;
            int totalWeight = 0;
            int[] ruleIndication = new int[numRules];
            for (int ri = 0; ri < numRules; ri++)
            {
                totalWeight += ruleGroup.rules[ri].Weight;
                ruleIndication[ri] = totalWeight;
            }

            int explored = 0;
            int ruleIndex = -1;

            // Pick which one we are going for
            do
            {
                // Int Random.Range excludes its upper bound, hence the +1 to include totalWeight.
                explored = UnityEngine.Random.Range(1, totalWeight + 1);
                for (int ri = 0; ri < numRules; ri++)
                {
                    if (explored <= ruleIndication[ri])
                    {
                        ruleIndex = ri;
                        break;
                    }
                }
            } while (exemptRules.Contains(ruleGroup.rules[ruleIndex]));

            Debug.Log(ruleGroup.rules[ruleIndex].Name + ": " +
                      ruleGroup.rules[ruleIndex].Danger + ", " +
                      ruleGroup.rules[ruleIndex].DangerMod);
            
            ruleset.Add(ruleGroup.rules[ruleIndex]);
        }
    }

    void AddOptionalRules(ref List<RuleData> ruleset)
    {
        int groupLength = optionalRuleGroups.Count;

        // Pick between 2 and 4 optional rule groups to add to the rule set
        List<RuleGroupData> tempGroups = new List<RuleGroupData>(optionalRuleGroups);
        // The int upper bound is exclusive, so this picks 2, 3 or 4 groups.
        int ruleAdditionAttempts = UnityEngine.Random.Range(2, 5);
        for (int addition = 0; addition < ruleAdditionAttempts; addition++)
        {
            // First wheel spin to determine which rule group
            int totalWeight = 0;
            int[] ruleGroupIndication = new int[tempGroups.Count];
            for (int ri = 0; ri < tempGroups.Count; ri++)
            {
                totalWeight += tempGroups[ri].Weight;
                ruleGroupIndication[ri] = totalWeight;
            }

            // The wheel is rebuilt each pass because tempGroups shrinks after every pick.
            int explored = UnityEngine.Random.Range(1, totalWeight + 1);
            int groupIndex = -1;

            // Pick a rule group

            for (int ri = 0; ri < groupLength; ri++)
            {
                if (explored <= ruleGroupIndication[ri])
                {
                    groupIndex = ri;
                    break;
                }
            }

            // Second spin to determine which rule out of the
            // group we are going to use
            RuleGroupData chosenGroup = tempGroups[groupIndex];
            int numRules = chosenGroup.NumRules;
            int randomRuleIndex = UnityEngine.Random.Range(0, numRules);

            // Exempt rules are skipped by moving forward without wrapping; reaching the end sets
            // -1 and no rule is added from this group.
            while (exemptRules.Contains(chosenGroup.rules[randomRuleIndex]))
            {
                randomRuleIndex++;
                if (randomRuleIndex >= numRules)
                {
                    randomRuleIndex = -1;
                    break;
                }
            }

            // Locked rules that are not unlocked are skipped forward in the same way.
            while (randomRuleIndex > -1 &&
			chosenGroup.rules[randomRuleIndex].Locked && 
			!unlockManager.IsRuleUnlocked(chosenGroup.rules[randomRuleIndex].Signal))
            {
                randomRuleIndex++;
                if (randomRuleIndex >= numRules)
                {
                    randomRuleIndex = -1;
                    break;
                }
            }

            if (randomRuleIndex > -1)
            {
                Debug.Log(chosenGroup.rules[randomRuleIndex].Name + ": " +
                          chosenGroup.rules[randomRuleIndex].Danger + ", " +
                          chosenGroup.rules[randomRuleIndex].DangerMod);
                ruleset.Add(chosenGroup.rules[randomRuleIndex]);
            }

            // We need to remove it from the list so that we don't
            // pick it twice.
            tempGroups.RemoveAt(groupIndex);
        }
    }

    /// <summary>
    /// Sums Danger and multiplies DangerMod: dangers 3 and 4 with mods 1.5 and 1 give 7 times 1.5,
    /// which is 10.5.
    /// </summary>
    float CheckDangerValue(List<RuleData> ruleset)
    {
        float additiveDanger = 0.0f;
        float multiplicativeDanger = 1.0f;

        for (int r = 0; r < ruleset.Count; r++)
        {
            additiveDanger += ruleset[r].Danger;
            multiplicativeDanger *= ruleset[r].DangerMod;
        }

        float totalDanger = additiveDanger * multiplicativeDanger;
		return totalDanger;
    }

    public void ValidateRuleset(ref List<RuleData> ruleset)
    {
        // Each impossible combination lists rules that must not all appear together.
        int numImpossibleRulesets = ruleContainer.NumImpossibleRulesets;
		int rsCount = ruleset.Count;

        for (int uid = 0; uid < numImpossibleRulesets; uid++)
        {
            ImpossibleRulesetData impossibleRulesetData = ruleContainer.impossibleRulesetData[uid];

            List<RuleRef> ruleRefs = impossibleRulesetData.rules;

            int numRuleRefs = ruleRefs.Count;
            int numOccurances = 0;
            for (int ri = 0; ri < numRuleRefs; ri++)
            {
                RuleRef ruleRef = ruleRefs[ri];
                for (int ri2 = 0; ri2 < rsCount; ri2++)
                {
                    // Each reference counts once at most thanks to the break below, so the count
                    // reaches numRuleRefs only when every referenced rule is present.
                    if (ruleset[ri2].Signal == ruleRef.Name)
                    {
                        numOccurances++;
                        if (numOccurances == numRuleRefs)
                        {
                            // Setting uid to -1 restarts the scan from the first combination after
                            // the loop increment, since a swapped-in rule can form a new conflict;
                            // ri and ri2 are pushed to their ends to leave the inner loops.
                            CorrectRule(ruleset, ruleRefs);
                            rsCount = ruleset.Count;
                            uid = -1;
                            ri = numRuleRefs;
                            ri2 = rsCount;
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike CheckDangerValue, only mods above 1 count, and they are summed rather than multiplied
    /// to hold the total down.
    /// </summary>
    public void CheckRulesetDangerValue(ref List<RuleData> ruleset)
    {
        float additiveDanger = 0;
        float multiplicativeDanger = 0;

        for (int ri = 0; ri < ruleset.Count; ri++)
        {
            additiveDanger += ruleset[ri].Danger;
            if (ruleset[ri].DangerMod > 1.0f)
            {
				// Use an additive modifier to keep the danger value from being too high
                multiplicativeDanger += ruleset[ri].DangerMod;
            }
        }

        // If no rule modified the danger value, keep it as is. If one or more rule modified it,
        // consider it as else part. NOTE: "else" never gets processed, this is just for readability
        if (multiplicativeDanger == 0)
        {
            multiplicativeDanger = 1.0f;
        }

        // Example: dangers 5 and 4 with mods 1.5 and 2 give 9 times 3.5, which is 31.5; being
        // above MaxDanger, rules are dropped.
        float totalDanger = additiveDanger * multiplicativeDanger;
        if(totalDanger > MaxDanger)
        {
            CapRulesetDanger(ref totalDanger, ref additiveDanger, ref multiplicativeDanger, ref ruleset);
        }
    }

    void CapRulesetDanger(ref float totalDanger, 
                          ref float currentDanger,
                          ref float currentDangerMod,
                          ref List<RuleData> ruleset)
    {
        // The loop continues while the total is above MaxDanger and some rule can still be dropped
        // without going below MinDanger.
        float neededDangerReduction = totalDanger - MaxDanger;

        while (neededDangerReduction > 0 && HasDroppableRule(ruleset, currentDanger, currentDangerMod))
        {
            int seed = UnityEngine.Random.Range(0, ruleset.Count);
            RuleData choice = ruleset[seed];
            
            // Rules that add no danger and no mod above 1 are never removed.
            if (choice.Danger > 0.0f ||
                choice.DangerMod > 1.0f)
            {
                float tempAdditiveDanger = 0.0f;
                float tempMultiplicativeDanger = currentDangerMod;
                float tempDanger = 0.0f;

                tempAdditiveDanger = currentDanger - choice.Danger;
                if(choice.DangerMod > 1.0f)
                {
                    tempMultiplicativeDanger -= choice.DangerMod;
                }
                // Continuing the 31.5 example, dropping the rule with danger 4 and mod 2 gives 5
                // times 1.5, which is 7.5; that is at least MinDanger so it is dropped.
                tempDanger = tempAdditiveDanger * tempMultiplicativeDanger;

                // We found a rule that we can drop, drop it - but only if it's not 
                // the last default rule in its rule group. Well still drop it, but 
                // add the other defaults to the rule set.
                if (tempDanger >= MinDanger)
                {
                    ruleset.Remove(choice);
                    // Dropping a default adds every other rule of its mandatory group back into
                    // the ruleset.
                    if (defaultRules.Contains(choice))
                    {
                        for (int mi = 0; mi < mandatoryRuleGroups.Count; mi++)
                        {
                            if (choice.Group == mandatoryRuleGroups[mi].Name)
                            {
                                for (int ri = 0; ri < mandatoryRuleGroups[mi].NumRules; ri++)
                                {
                                    if (choice != mandatoryRuleGroups[mi].rules[ri])
                                    {
                                        ruleset.Add(mandatoryRuleGroups[mi].rules[ri]);
                                    }
                                }
                            }
                        }
                    }

                    totalDanger = tempDanger;
                    currentDanger = tempAdditiveDanger;
                    currentDangerMod = tempMultiplicativeDanger;
                    // Running values are updated only when a drop is accepted, so rejected random
                    // picks leave the state unchanged.
                    neededDangerReduction = totalDanger - MaxDanger;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same test as CapRulesetDanger so that its random loop runs only while at least one
    /// drop is acceptable.
    /// </summary>
    private bool HasDroppableRule(List<RuleData> ruleset, float currentDanger, float currentDangerMod)
    {
        for (int i = 0; i < ruleset.Count; i++)
        {
            RuleData r = ruleset[i];
            if (r.Danger > 0.0f || r.DangerMod > 1.0f)
            {
                float mod = currentDangerMod;
                if (r.DangerMod > 1.0f)
                    mod -= r.DangerMod;
                if ((currentDanger - r.Danger) * mod >= MinDanger)
                    return true;
            }
        }
        return false;
    }

	public bool HasValidCustomRuleset()
	{
		return IsValidRuleset(customRuleset);	
	}
	
	bool IsValidRuleset(List<RuleData> ruleset)
    {
        int numImpossibleRulesets = ruleContainer.NumImpossibleRulesets;
		int numCustomRules = ruleset.Count;
		bool isValid = true;
		// Reset here so a passing set leaves it null.
		lastImpossibleRuleset = null;
		
        for (int uid = 0; uid < numImpossibleRulesets; uid++)
        {
            ImpossibleRulesetData impossibleRulesetData = ruleContainer.impossibleRulesetData[uid];

            List<RuleRef> ruleRefs = impossibleRulesetData.rules;

            int numRuleRefs = ruleRefs.Count;
            int numOccurances = 0;
            for (int ri = 0; ri < numRuleRefs; ri++)
            {
                RuleRef ruleRef = ruleRefs[ri];
                for (int ri2 = 0; ri2 < numCustomRules; ri2++)
                {
                    if (ruleset[ri2].Signal == ruleRef.Name)
                    {
                        numOccurances++;
                        if (numOccurances == numRuleRefs)
                        {
							// A forbidden combination is allowed when any of its exception rules
							// is also in the set.
							bool exceptionFound = false;
							
							List<RuleRef> exceptions = impossibleRulesetData.exceptions;
							for(int i = 0; i < exceptions.Count; i++)
							{
								for (int ri3 = 0; ri3 < numCustomRules; ri3++)
								{
									if (ruleset[ri3].Signal == exceptions[i].Name)
									{
										exceptionFound = true;
										break;
									}
								}
								
								if(exceptionFound) break;
							}
							
							if(!exceptionFound)
							{
								// Later failing combinations overwrite earlier ones, so the last
								// match in container order is kept.
								lastImpossibleRuleset = impossibleRulesetData;
							}
							
                            // Scanning continues after a failure so every combination is checked.
                            isValid = isValid && exceptionFound;
							
                            break;
                        }
                    }
                }
            }
        }
		
		
		
		return isValid;
    }

    public int GetPresetIndex(List<RuleData> ruleset)
    {
        int presetIndex = -1;
        // Covers the four base presets plus one per rule unlock, matching the unlock preset
        // indexes from 4 up.
        for (int ri = 0; ri < 4 + Singleton<UnlockManager>.Instance.GetNumberOfRuleUnlocks(); ri++)
        {
            List<RuleData> presetRuleset = GetPresetRuleset(ri);
            // Match needs equal length and every signal of the ruleset found in the preset; order
            // does not matter.
            if (presetRuleset.Count == ruleset.Count)
            {
                presetIndex = ri;
                for (int rsi = 0; rsi < ruleset.Count; rsi++)
                {
                    int index = presetRuleset.FindIndex(x => x.Signal == ruleset[rsi].Signal);
                    if (index < 0)
                    {
                        presetIndex = -1;
                        break;
                    }
                }

                if (presetIndex > -1)
                    break;
            }
        }

        return presetIndex;
    }

    public int GetFaveIndex(List<RuleData> ruleset)
    {
        int faveIndex = -1;
		int numFaves = faves.Length;
        for (int rfi = 0; rfi < numFaves; rfi++)
        {
            if(IsFaveSlotEmpty(rfi)) continue;
            
            // Slots are matched with the same length-and-signal test as GetPresetIndex; the first
            // matching slot wins.
            List<RuleData> faveRuleset = GetFave(rfi);
            if (faveRuleset.Count == ruleset.Count)
            {
                faveIndex = rfi;

                for (int rsi = 0; rsi < ruleset.Count; rsi++)
                {
                    int index = faveRuleset.FindIndex(x => x.Signal == ruleset[rsi].Signal);
                    if (index < 0)
                    {
                        faveIndex = -1;
                        break;
                    }
                }

                if (faveIndex > -1)
                    break;
            }
        }

        return faveIndex;
    }

    public bool IsPreset(List<RuleData> ruleset)
    {
        bool isPreset = false;
        // Unlike GetPresetIndex, only the four base presets count here.
        for (int ri = 0; ri < 4; ri++)
        {
            List<RuleData> presetRuleset = GetPresetRuleset(ri);
            if (presetRuleset.Count == ruleset.Count)
            {
                isPreset = true;
                for (int rsi = 0; rsi < ruleset.Count; rsi++)
                {
                    int index = presetRuleset.FindIndex(x => x.Signal == ruleset[rsi].Signal);
                    if (index < 0)
                    {
                        isPreset = false;
                        break;
                    }
                }

                if (isPreset)
                    break;
            }
        }

        return isPreset;
    }

    void CorrectRule(List<RuleData> ruleset, List<RuleRef> ruleRefs)
    {
        int numRuleWeights = ruleRefs.Count;
        // Picks one rule of the conflict at random to remove.
        int seed = UnityEngine.Random.Range(0, numRuleWeights);
        RuleRef refToRemove = ruleRefs[seed];
        RuleData ruleToRemove = null;

        int numRules = ruleset.Count;
        for (int ri = 0; ri < numRules; ri++)
        {
            if (ruleset[ri].Signal == refToRemove.Name)
            {
                ruleToRemove = ruleset[ri];
                break;
            }
        }

        RuleGroupData mandatoryRuleGroup = GetMandatoryRuleGroup(ruleToRemove);

        // A mandatory group must keep a rule, so one of its other rules is added as a replacement;
        // the group must hold a rule other than the removed one for the loop to finish.
        if (mandatoryRuleGroup != null)
        {
            RuleData ruleToAdd = ruleToRemove;
            while (ruleToAdd == ruleToRemove)
            {
                int numGroupRules = mandatoryRuleGroup.NumRules;
                int randomGroupRuleIndex = UnityEngine.Random.Range(0, numGroupRules);
                ruleToAdd = mandatoryRuleGroup.rules[randomGroupRuleIndex];
            }
            ruleset.Add(ruleToAdd);
        }

        // Removal comes after the add; List.Remove takes the first occurrence, which is the
        // original entry.
        ruleset.Remove(ruleToRemove);
    }
	
	//--------------
	//  Exempt rules
	//--------------
	public bool IsRuleExempt(string ruleName)
	{
		RuleData rule = GetRuleByName(ruleName);
		// Unknown names count as exempt, so ExemptRule does nothing for them.
		if(rule == null)
			return true; //this shouldn't matter, we should not be able to call this unless it has been locked in the first place
		return exemptRules.Contains(rule);	
	}
	
	public bool CanRuleBeExempt(string ruleName)
	{
		RuleData rule = GetRuleByName(ruleName);
		 
		RuleGroupData ruleGroup = null;
		
		// Rules outside any mandatory group can always be exempted.
		for (int rgi = 0; rgi < mandatoryRuleGroups.Count; rgi++)
		{
			if (mandatoryRuleGroups[rgi].rules.Contains(rule))
			{
				ruleGroup = mandatoryRuleGroups[rgi];
				break;
			}
		}
		
		if(ruleGroup != null)
		{
			int exemptCount = 0;
			for(int i = 0; i < ruleGroup.NumRules; i++)
			{
				if(exemptRules.Contains(ruleGroup.rules[i]))
					exemptCount++;
			}
			
			// Keeps at least one non-exempt rule per mandatory group: in a group of three with two
			// already exempt, this returns false.
			if(exemptCount >= ruleGroup.NumRules - 1)
				return false;
			return true;
		}
		return true;
	}

    public void ExemptRule(string ruleName)
    {
		if(IsRuleExempt(ruleName)) return;
		
	    RuleData ruleToExempt = GetRuleByName(ruleName);
	    
	    exemptRules.Add(ruleToExempt);
    }
    
    public void UnexemptRule(string ruleName)
    {
	    RuleData ruleToNotExempt = GetRuleByName(ruleName);
	    
	    exemptRules.Remove(ruleToNotExempt);
    }
    
    RuleGroupData GetMandatoryRuleGroup(RuleData rule)
    {
        int numMandatoryRuleGroups = mandatoryRuleGroups.Count;
        for (int mi = 0; mi < numMandatoryRuleGroups; mi++)
        {
            if (mandatoryRuleGroups[mi].rules.Contains(rule))
            {
                return mandatoryRuleGroups[mi];
            }
        }

        return null;
    }
   
    
    #endregion

	//-------------------------
    // CUSTOM RULESET OPERATIONS
    //-------------------------
	public bool AddRuleToCustomRuleset(string signalName)
	{
		bool added = false;
		// Duplicate signals are refused; an unknown signal is not found by IsInCustomRuleset, so a
		// null rule gets added.
		if(!IsInCustomRuleset( signalName))
		{
			RuleData rule = GetRuleBySignal( signalName);
			customRuleset.Add(rule);
			added = true;
		}

		return added;

	}
	
	public void RemoveRuleFromCustomRuleset( string signalName)
	{
		if(IsInCustomRuleset( signalName))
		{
			RuleData rule = GetRuleBySignal( signalName);
			customRuleset.Remove(rule);
		}
	}

	public bool IsInCustomRuleset( string signalName)
	{
		bool isIn = false;
		RuleData rule = GetRuleBySignal( signalName);
		if(rule != null)
		{
			isIn = customRuleset.Contains( rule);
		}

		return isIn;
	}

	/// <summary>
    /// Gets the custom ruleset.
    /// </summary>
    /// <returns>The custom ruleset.</returns>
	public List<RuleData> GetCustomRuleset()
	{
		// Returns the live list, so callers' edits change the custom ruleset and later faves
		// copied from it.
		return customRuleset;
	}

    //-------------------------
    // EDIT RULESET MENU
    //
    // Operations
    //-------------------------
    public int NumRules
    {
        get
        {
            return ruleContainer.NumRules;
        }
    }

    public RuleData GetRule(int index)
    {
        return ruleContainer.GetRuleData(index);
    }
    
    public RuleData GetRuleByName(string ruleName)
    {
		int cnt = NumRules;    
	    for(int i = 0; i < cnt; i++)
	    {
			RuleData rule = GetRule(i);
		    // Linear scan returning the first rule with this name, or null when none matches.
		    if(rule.Name == ruleName)
		    {
			    return rule;
		    }
	    }
	    
	    return null;
    }
    
    public RuleData GetRuleBySignal(string signalName)
    {
		int cnt = NumRules;    
	    for(int i = 0; i < cnt; i++)
	    {
			RuleData rule = GetRule(i);
		    // Linear scan by signal; faves, presets and the chaos generator all find rules this
		    // way.
		    if(rule.Signal == signalName)
		    {
			    return rule;
		    }
	    }
	    
	    return null;
    }

    public bool IsRuleDefault(RuleData rule)
    {
        return defaultRules.Contains(rule);
    }
    
	public bool IsRuleMandatory(RuleData rule)
	{
		int cnt = mandatoryRuleGroups.Count;
		for(int i = 0; i < cnt; i++)
		{
			// A rule counts as mandatory when any mandatory group contains it, default or not.
			if(mandatoryRuleGroups[i].rules.Contains(rule))
			{
				return true;	
			}
		}
		
		return false;
	}
    #region "Faves" data

	public List<RuleData> GetFave(int index)
    {
        List<RuleData> faveRules = null;
        
		// Indexes at or beyond the slot count return null.
		if(index < faves.Length)
        	faveRules = faves[index];

        return faveRules;
    }
    
    public bool IsFaveSlotEmpty(int index)
    {
	    bool bEmpty = false;
	    // Assumes the slot is not null; LoadFaves can leave a null slot when the file stored one.
	    if(faves[index].Count == 0)
	    	bEmpty = true;
	    
	    return bEmpty;
    }
    #endregion
    
    public ImpossibleRulesetData LastImpossibleRuleset
    {
		get{return lastImpossibleRuleset;}
    }
    
    public List<RuleData> DefaultRuleset
    {
	    get{ return defaultRules;}
    }
    
    public int NumFaves
    {
	    get
	    {
		    // Counts down from four for each empty slot, giving the number of filled slots.
		    int numUsed = faves.Length;
		    for(int i = 0; i < faves.Length; i++)
		    {
			    if(IsFaveSlotEmpty(i))
				    numUsed--;
		    }
		    
		    return numUsed;
	    }
    }
}
