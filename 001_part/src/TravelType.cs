namespace Wisps
{
	/// <summary>
	/// The wisp tiers 0, 1 and 2 (common, rare, epic) as AppScript.Bonus weighs their runs.
	/// </summary>
	public enum TravelType {Common, Floating, Burrowing}
}
