/// <summary>
/// Responses to cheating: first and second warnings, then a lock-out.
/// </summary>
public enum CheatingPunishmentType
{
	FirstWarning,
	SecondaryWarning,
	LockOut
}
