/*
 * PUBList is the stored record of every PUB and which one is active. The active one is kept as an
 * index into AllPUBS, with -1 for none. PUBListModel turns it into JSON and back with JsonFx. A
 * "__type" hint is written so each entry comes back as its concrete subclass. Empty input gives
 * the default list of five locked level-0 PUBs.
 */
using System.Collections.Generic;
using JsonFx.Json;
using NorneRel.Data;
using System;

[Serializable]
public class PUBList : IUserData
{
	public System.Collections.Generic.List<PUB> AllPUBS;
	/// <summary>
	/// Index into AllPUBS, or -1 when no PUB is active.
	/// </summary>
	public int ActivePUBIndex;
	
	public PUBList()
	{
		AllPUBS = new System.Collections.Generic.List<PUB>();
	}
	
	[JsonIgnore]
	public PUB this[int i]
	{
		get{return AllPUBS[i];}
		set{ AllPUBS[i] = value;}
	}

	[JsonIgnore]
	public PUB ActivePUB
	{
		get{
			if(ActivePUBIndex == -1){
				return null;
			}
			
			return this[ActivePUBIndex];
		}
		set{
			if(value == null)
			{
				ActivePUBIndex = -1;
			}
			else
			{
				// Matches by Type, not by reference, so a PUB from another list selects this
				// list's entry of the same type; no match gives -1, the same as none.
				ActivePUBIndex = AllPUBS.FindIndex((PUB pub) => 
				{
					return pub.Type == value.Type;
				});
			}
		}
		}
    
    public void Add(PUB pub)
    {
        this.AllPUBS.Add(pub);
    }
    
	public List<PUB> getAllPUBs()
	{
		return AllPUBS;
	}
    
    public PUB GetPUBByType(PUBType pubType)
    {
		return AllPUBS.Find(x => x.Type == pubType);
    }

	public bool IsLocked(PUBType type)
	{
		PUB pub = this.AllPUBS.Find(x => x.Type == type);
		return pub.Locked;
	}

	public void GenerateDefaultData()
	{
		this.ActivePUBIndex = -1;

		this.AllPUBS = new List<PUB>();
		
		// we need to use a method that automatically deduces the correct class and calling Init instead of just
		// defining the specific class type as var x, if we want overriden methods ie IsTargetRequired to work
		// (we're not allowed to override methods cast as a variable)
		this.AllPUBS.Add(new UpgradeAnimals().Init(PUBType.UpgradeAnimals, 0, true, -1));
		this.AllPUBS.Add(new MudRemover().Init(PUBType.MudRemover, 0, true, -1));
		this.AllPUBS.Add(new RemoveRock().Init(PUBType.RemoveRock, 0, true, -1));
		this.AllPUBS.Add(new RemoveAnimals().Init(PUBType.RemoveAnimals, 0, true, -1));
		this.AllPUBS.Add(new BombAnything().Init(PUBType.BombAnything, 0, true, -1));
	}
}

public class PUBListModel : DataModelAbstract<PUBList>
{
	public override void GenerateDefaultData()
	{
		this.Data = new PUBList();
		this.Data.GenerateDefaultData();
	}

	public override string Serialize()
	{
		System.Text.StringBuilder SB = new System.Text.StringBuilder();

		JsonWriterSettings wsettings = new JsonWriterSettings();
		// Adds the concrete class name to each object, which Deserialize needs to rebuild the
		// abstract PUB entries.
		wsettings.TypeHintName = "__type";
		wsettings.PrettyPrint = true;

		JsonWriter writer = new JsonWriter(SB, wsettings);
		writer.Write(this.Data);

		return SB.ToString();
	}

    public override void Deserialize(string dataString)
    {
		if(string.IsNullOrEmpty(dataString))
		{
			this.GenerateDefaultData();
		}
		else
		{
			JsonReaderSettings rsettings = new JsonReaderSettings ();
			rsettings.TypeHintName = "__type";
			// The reader uses the same hint name as Serialize so the written type names are
			// recognised.
			rsettings.ForceTypeDetect = true;

			JsonReader reader = new JsonReader(dataString, rsettings);

			this.Data = reader.Deserialize<PUBList>();
		}
    }
}
