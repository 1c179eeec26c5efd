namespace SettlersEngine
{
	/// <summary>
	/// The context is passed on each call, so the same node can be walkable for one query and
	/// blocked for another.
	/// </summary>
	public interface IPathNode<TUserContext>
	{
        /// <summary>
        /// Can we step through this node? Basically, is terrain OK?
        /// </summary>
        bool IsWalkable(TUserContext inContext);
	}
}
