/*
 * Base for social player records. Subclasses supply the account type and photo access. The virtual
 * properties either keep their own values here or are overridden to point elsewhere, and ToString
 * lists the main fields.
 */
using UnityEngine;
using SmartLocalization;

public abstract class SocialPlayerObj {
	/// <summary>
	/// Cache for subclasses that build the photo path lazily.
	/// </summary>
	protected string _profilePhotoPath;
	
	public abstract string socialAccountType {get;}

	public abstract string getProfilePhotoPath();
	public abstract bool hasProfilePhoto();
	public abstract Texture2D getProfilePhoto();

	protected SocialPlayerObj() {

	}

	public virtual string socialId { get; set; }

	public virtual string alias { get; set ; }

	public virtual string displayName { get; set; }

	public virtual bool isFriend { get; set; }

	public override string ToString() {
		return string.Format("<Player> netowrk:{0}, playerId:{1}, alias:{2}, displayName:{3}, isFriend:{4}", socialAccountType, socialId, alias, displayName, isFriend);
	}
}
