/*
 * Fills a user panel: puts the display name into the text, asks its director to shrink it, then
 * loads the avatar built from the same user.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor;

namespace QuaroNor.UI {
	public class UserInfoGroupDirector : MonoBehaviour {
		public NetworkAvatar avatarImage;
		public TextShrinkDirector displayNameDirector;

		public void setUser(User user) {
			displayNameDirector.textObject.text = user.displayName;
			displayNameDirector.shrink ();
			avatarImage.load (AvatarUIData.fromUser (user));
		}
	}
}
