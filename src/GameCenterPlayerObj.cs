/*
 * Adapts a GameCenterPlayer to the SocialPlayerObj interface. Every overridden property and photo
 * method reads or writes the wrapped player, and the account type is always
 * SocialAccountType.GameCenter. The constructors differ only in how that player is obtained: built
 * from a dictionary, built from an id and alias, or taken as given.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCenterPlayerObj : SocialPlayerObj {

	#region Properties
	private GameCenterPlayer _primesGameCenterPlayer;
	#endregion


	#region Constructor

	public GameCenterPlayerObj(Dictionary<string, object> dict): base() {
		if (_primesGameCenterPlayer == null) {
			_primesGameCenterPlayer = new GameCenterPlayer(dict);
		}
	}

	/// <summary>
	/// Builds the same dictionary shape the first constructor accepts, with the id under
	/// "playerId".
	/// </summary>
	public GameCenterPlayerObj(string socialId, string alias) {
		Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["playerId"] = socialId;
		dict["alias"] = alias;

		if (_primesGameCenterPlayer == null) {
			_primesGameCenterPlayer = new GameCenterPlayer(dict);
		}
	}

	/// <summary>
	/// The given player is used as is, with no dictionary step.
	/// </summary>
	public GameCenterPlayerObj(GameCenterPlayer gcPlayer): base() {
		_primesGameCenterPlayer = gcPlayer;
	}
	#endregion



	public override string socialAccountType {
		get {
			return SocialAccountType.GameCenter;
		}
	}

	public override string socialId {
		get { return _primesGameCenterPlayer.playerId; }
		set { _primesGameCenterPlayer.playerId = value; }
	}

	public override string alias {
		get { return _primesGameCenterPlayer.alias; }
		set { _primesGameCenterPlayer.alias = value; }
	}

	public override string displayName {
		get { return _primesGameCenterPlayer.displayName; }
		set { _primesGameCenterPlayer.displayName = value;}
	}

	public override bool isFriend {
		get { return _primesGameCenterPlayer.isFriend; }
		set { _primesGameCenterPlayer.isFriend = value; }
	}

	public override bool hasProfilePhoto() {
		return _primesGameCenterPlayer.hasProfilePhoto;
	}

	public override Texture2D getProfilePhoto() {
		return _primesGameCenterPlayer.profilePhoto;
	}

	public override string getProfilePhotoPath() {
		return _primesGameCenterPlayer.profilePhotoPath;
	}
}
