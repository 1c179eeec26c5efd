/*
 * PUB is the abstract base for power-ups: it keeps the lock state, level and type and the upgrade
 * price table, and leaves names, charge rules and board effects to subclasses. The XmlInclude
 * attributes list the five subclasses so XML serialization of a PUB reference can write and read
 * them. PUBCenterController keeps the list in a PUBListModule backed by the data center. Its Init
 * moves a legacy XML file into that store, then loads it or generates defaults. Upgrade, activate
 * and unlock calls change the list and save it. PUBCenterControllerStandAlone overrides the read
 * and activate methods to use an in-memory default list.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;
using System;
using NorneRel.Data;

[XmlInclude(typeof(RemoveRock))]
[XmlInclude(typeof(UpgradeAnimals))]
[XmlInclude(typeof(RemoveAnimals))]
[XmlInclude(typeof(BombAnything))]
[XmlInclude(typeof(MudRemover))]
public abstract class PUB : IPUB
{
    /// <summary>
    /// Entry i is the price of leaving level i + 1; the values run 30² × 1 up to 160², i.e. 900 to
    /// 25600. The 14 entries cover levels 1 to 14, and at level 15 CostForNextUpgrade returns 0.
    /// </summary>
    private int[] costForUpgrades = new int[] { 900, 1600, 2500, 3600, 4900, 6400, 8100, 10000, 12100, 14400, 16900, 19600, 22500, 25600 };
    protected float minRandomWaitTime = 0.12f;
    protected float maxRandomWaitTime = 0.48f;

    /// <summary>
    /// Gives a locked level-0 PUB; the XML serializer needs a public parameterless constructor, and
    /// GenerateDefaultData builds entries this way before calling Init.
    /// </summary>
    public PUB()
	{
		this.Locked = true;
		this.Level = 0;
	}
    
	public PUB(PUBType type, int level, bool locked, int unlocksAtLevel)
    {
		this.Locked = locked;
		this.Level = level;
        this.Type = type;
    }

	[Obsolete("use UnlockedAtLevel")]
	public int UnlocksAtLevel { get { return -1; } private set { } }

	/// Upgrades this instance.
	/// <returns>Returns true if the upgrade was performed, returns false if already at max level</returns>
    public Boolean Upgrade()
    {
        // At MaxLevel (15 by default) the level stays unchanged and false is returned.
        if(this.Level < MaxLevel)
        {
            this.Level += 1;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool UpgradeToLevel(int iLevel)
    {
        // Accepts any value not above MaxLevel, so it can also lower the level.
        if(iLevel <= MaxLevel)
        {
            this.Level = iLevel;
            return true;
        }
        else
        {
            return false;
        }
    }

	//Returns cost for a puc in its CURRENT level. i.e. level 1
    public int CostForNextUpgrade()
    {
        if(this.Level != MaxLevel)
        {
            // Level 3 reads costForUpgrades[2] = 2500.
            return costForUpgrades[this.Level - 1];
        }
        else
        {
            return 0;
        }
    }
    
    public Boolean IsUpgradable()
    {
        if(this.Level < MaxLevel)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Changes only through the constructors, Init and Unlock.
	/// </summary>
	public bool Locked { get; private set; }
	public int Level { get; set; }
	public PUBType Type { get; private set; }
	
	/// <summary>
	/// Returns this so construction and setup fit in one expression, as in
	/// PUBList.GenerateDefaultData.
	/// </summary>
	public PUB Init(PUBType type, int level, bool locked, int unlocksAtLevel){
		this.Locked = locked;
		this.Level = level;
		this.Type = type;
		return this;
	}

    //Unlock from episode completion
	public void Unlock()
	{
		this.Locked = false;
		
		// Unlocking also raises the level, so a default level-0 PUB becomes level 1 and its first
		// upgrade costs 900.
		this.UpgradeLevel();
	}

	public void UpgradeLevel()
	{
		this.Level += 1;
	}

    public abstract string Name { get; }
    public abstract string AudioPrefix { get; }
    public abstract string ShortAbilityText { get; }
    public abstract string ShortChargeText { get; }
    public abstract string ActivationText { get; }
    protected abstract string BaseFrameLabel { get; }

    /// <summary>
    /// A base label "X" at level 3 gives "X_3"; passing forLevel gives another level's frame.
    /// </summary>
    public string GetFrameLabel(int forLevel = -1)
	{
		if(forLevel == -1)
			return this.BaseFrameLabel + "_" + this.Level;
		else
			return this.BaseFrameLabel + "_" + forLevel;
	}

    public abstract string ChargeIcon { get; }
    protected abstract int GetXForLevel(int level);
    protected abstract string GetStringXForLevel(int level);

    public virtual int MaxLevel { get { return 15; } }
	public virtual int UnlockedAtLevel { get { return -1; } } // -1 means locked from the start
	public virtual int PremiumCost { get { return -1; } } // -1 means it is not for sale
	public abstract bool IsPremium { get; }
	public virtual int[] UsableLevels { get { return null; } }// null means it can be used at any level
	public virtual int[] RecommendedLevels { get { return null; } }// null means it can be used at any level
	
	public abstract float DetermineChargeForAnimalCollect(int animalType, int level, int usageCount);

	/// <summary>
	/// No PUB charges on a completed move; GamePUB.applyCharge ignores a zero charge.
	/// </summary>
	public float DetermineChargeForMoveComplete()
	{
		return 0;
	}

	// Get state specific data
	public abstract bool IsTargetRequired();
	/// <summary>
	/// The -1 defaults mean no target; GamePUB.PickTarget uses the result to choose WaitForApply or
	/// ReadyToActivate.
	/// </summary>
	public abstract bool ApplyPUB(FarmGameScene gameScene, int x = -1, int y = -1);
	public abstract bool ValidateTile(GameTile<UnityEngine.Transform> gameTile, System.Object param);
}

public class PUBCenterController
{
	private ISoftCurrencyController softCurrencyController;
    private PUBListModule pubList;
	private NorneRel.Data.IDataCenter pubStorage;

    public event Action PUBUnlocked;

    public PUBCenterController(NorneRel.Data.IDataCenter dataCenter, ISoftCurrencyController softCurrencyController)
	{
        this.softCurrencyController = softCurrencyController;
		this.pubStorage = dataCenter;

		this.pubList = new PUBListModule(this.pubStorage);
	}

	//Only Used for Testing on other childclases
	protected PUBCenterController()
	{
		
	}
	
	public virtual List<PUB> GetAllPUBS()
	{
		return this.pubList.Data.getAllPUBs();
	}

	//Method should be called before the game has initialized();
	public void Init()
	{
		// Move a legacy pub list file into the data model, then load from the data center
		string fileName = "pubList";
		string filePath = "PUBShared/" + fileName + ".xml";
		string fileContent = FileManager.LoadUserFile(filePath);
		if(!string.IsNullOrEmpty(fileContent))
		{
			// Debug builds read the file as plain text, other builds decrypt it first. Deleting it
			// after the save makes the move happen once.
			string xml = UnityEngine.Debug.isDebugBuild ? fileContent : StringCipher.Decrypt(fileContent, "YOUR_CIPHER_KEY", false);
			this.pubList.Data = XML.DeserializeObject<PUBList>(xml);
			this.pubList.Save();
			FileManager.DeleteUserFile(filePath);
		}

		// Loading runs after a migration too, and defaults are made only when storage holds no
		// list.
		this.pubList.Load();
		
		if(this.pubList.Data == null)
		{
			this.pubList.GenerateDefaultData();
		}
	}
	
	public virtual bool IsPUBLocked(PUBType type)
	{
		return this.pubList.Data.IsLocked(type);
	}

    public Int32 UpgradePUB(PUBType pubType)
    {
        IPUB pub = GetPUBByType(pubType);
        // Returns 0 on success and -1 at max level or when currency is short. The upgraded PUB
        // also becomes the active one.
        if(pub.IsUpgradable() && pub.CostForNextUpgrade() <= this.softCurrencyController.GetSoftCurrencyCount())
        {
            // The price depends on the current level, so it is spent before Upgrade raises it.
            this.softCurrencyController.Spend(pub.CostForNextUpgrade());
            pub.Upgrade();
            this.pubList.Data.ActivePUB = (PUB)pub;
            this.pubList.Save();
            return 0;
        }
        return -1;
    }

	public virtual void ActivatePUB(PUBType pubType)
    {
		this.pubList.Data.ActivePUB = this.pubList.Data.GetPUBByType( pubType );
		this.pubList.Save();
    }
	
	public virtual IPUB GetPUBByType(PUBType pubType)
    {
		return this.pubList.Data.GetPUBByType( pubType );
    }
	
	public IPUB UnlockPUBForLevelAndReturn(int level)
	{
		// At most one PUB is unlocked per call, the first locked one whose UnlockedAtLevel
		// matches; null if none does.
		foreach(PUB pub in this.pubList.Data.getAllPUBs())
		{
			if(pub.Locked && pub.UnlockedAtLevel == level)
			{
				return this.unlockAndSavePUBList(pub);
			}
		}
        return null;
	}

	public IPUB UnlockPremiumPUB(PUBType type)
	{
		foreach(PUB pub in this.pubList.Data.getAllPUBs())
		{
			if(pub.Locked && pub.IsPremium && pub.Type == type)
			{
				return this.unlockAndSavePUBList(pub);
			}
		}
        return null;
	}

	/// <summary>
	/// Unlocks, makes the PUB active and notifies listeners before saving, so listeners see the new
	/// state first.
	/// </summary>
	private PUB unlockAndSavePUBList(PUB pub)
	{
		pub.Unlock ();

		this.pubList.Data.ActivePUB = pub;
		if(PUBUnlocked != null)
		{
			PUBUnlocked();
		}
		this.pubList.Save();

		return pub;
	}
	
	public virtual PUB GetActivePUB()
	{
		return this.pubList.Data.ActivePUB;
	}
	
	public void Reload()
	{
		this.pubList.Load();

		// Raised after every reload, whether or not anything was unlocked, so listeners refresh
		// from the reloaded list.
		if(PUBUnlocked != null)
		{
			PUBUnlocked();
		}
	}
}

//For use in testing where Advspecialscripting is not instanicated
public class PUBCenterControllerStandAlone : PUBCenterController
{
	private PUBList pubListStandAlone;
	public PUBCenterControllerStandAlone() : base()
	{
		this.pubListStandAlone = new PUBList();
		this.pubListStandAlone.GenerateDefaultData();
	}
	
	public override List<PUB> GetAllPUBS()
	{
		return this.pubListStandAlone.getAllPUBs();
	}
	
	public override bool IsPUBLocked(PUBType type)
	{
		return this.pubListStandAlone.IsLocked(type);
	}
	
	public override void ActivatePUB(PUBType pubType)
	{
		this.pubListStandAlone.ActivePUB = this.pubListStandAlone.GetPUBByType( pubType );
	}
	
	public override IPUB GetPUBByType(PUBType pubType)
	{
		return this.pubListStandAlone.GetPUBByType( pubType );
	}

	public override PUB GetActivePUB()
	{
		return this.pubListStandAlone.ActivePUB;
	}	
}
