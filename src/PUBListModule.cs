/*
 * Registers the power-up list data module under ID, with its model, a PUBListMerger in both merger
 * slots, and SyncMode.BOTH.
 */
using NorneRel;
using NorneRel.Data;

public class PUBListModule : DataModuleAbstract<PUBList>
{
	public const string ID = "PUBList_May_2015";
	
	public PUBListModule(IDataCenter dataCenter) : base(dataCenter, new PUBListModel(), new PUBListMerger(), SyncMode.BOTH, new PUBListMerger())
	{
	}
	
	public override string GetID()
	{
		return ID;
	}
	
	public override void OnLoadComplete(bool success)
	{
		base.OnLoadComplete(success);
	}
}
