/// <summary>
/// Which account action a confirmation popup asks the player to confirm.
/// </summary>
public enum ConfirmAccountPopupType
{
	LoadCloudBurrow,
	LinkAccount,
	UnLinkAccount,
	LoadExisting
}
