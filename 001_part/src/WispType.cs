/// <summary>
/// The three wisp tiers, gathered in this order; Level gives each spawned wisp its tier as
/// CharacterWisp.Type, which Level.CheckWisp reads as 0, 1 and 2.
/// </summary>
public enum WispType {Common, Rare, Epic}
