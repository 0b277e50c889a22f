/// <summary>
/// Picks which delayed tail sound DecreaseFollowers arms: crash or lose.
/// </summary>
public enum DecreaseReason {Crash, Lost}
