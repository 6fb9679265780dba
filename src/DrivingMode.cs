/// <summary>
/// Who drives a vehicle: the player (Forward), nobody after leaving it (NoControl), or nobody yet
/// while it waits at the spawn point (Idle).
/// </summary>
public enum DrivingMode { Forward, NoControl, Idle }
