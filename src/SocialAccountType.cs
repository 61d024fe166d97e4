/*
 * Short string codes for social account types, a check that a string is one of them, and a
 * display-name lookup.
 */
using UnityEngine;

	public class SocialAccountType {

		public const string GameCenter 	= "gc";
		public const string Facebook 		= "fb";
		public const string LocalUser 	= "lu";
		public const string System			= "d";

		public static bool isValidSocialAccountType(string socialAccountType) {
			if (socialAccountType == GameCenter ||
			    socialAccountType == Facebook ||
			    socialAccountType == LocalUser ||
			    socialAccountType == System)
				{
					return true;
				}
			return false;
		}

		/// <summary>
		/// Only Game Center and Facebook have display names; LocalUser, System and any other value
		/// give an empty string.
		/// </summary>
		public static string GetFullName(string accountType) {
			switch (accountType) {
				case GameCenter:
					return "Game Center";
				case Facebook:
					return "Facebook";

				default:
					return string.Empty;
			}
		}
	}
