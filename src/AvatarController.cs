/*
 * Shows a player's avatar texture, alias and status, refreshed every frame from the social and
 * service singletons. A local instance shows the signed-in player and the online state. Any other
 * instance shows the opponent in the current duel and leaves the display unchanged while there is
 * no duel.
 */
using UnityEngine;

public class AvatarController : MonoBehaviour {

	public Renderer avatarRenderer;
	public TextMesh aliasText;
	public TextMesh statusText;
	public bool local = true;

	public Texture avatar {
		get {
			return this.avatarRenderer.material.mainTexture;
		}
		set {
			this.avatarRenderer.material.mainTexture = value;
		}
	}

	public string alias {
		get {
			return this.aliasText.text;
		}
		set {
			this.aliasText.text = value;
		}
	}

	public string status {
		get {
			return this.statusText.text;
		}
		set {
			this.statusText.text = value;
		}
	}

	private void Awake () {
		this.alias = null;
	}

	private void Update () {
		if (this.local) {
			if (this.statusText != null) {
				this.status = Singelton<ServiceClient>.Instance.online ? Localize.Text ("ONLINE") : Localize.Text ("OFFLINE");
			}

			this.SetupAvatar (Singelton<SocialController>.Instance.player);
		} else {
			var duel = Singelton<SocialController>.Instance.currentDuel;

			if (duel != null) {
				var opponentId = duel.GetOpponent (Singelton<SocialController>.Instance.player.id);
				this.SetupAvatar (Singelton<SocialController>.Instance.GetPlayer (opponentId));
			}
		}
	}

	/// <summary>
	/// A null player shows UNKNOWN and a player without a name shows GUEST. The avatar lookup still
	/// receives the null player.
	/// </summary>
	private void SetupAvatar (Player player) {
		if (player != null) {
			this.alias = player.name != null ? player.name : Localize.Text ("GUEST");
		} else {
			this.alias = Localize.Text ("UNKNOWN");
		}

		this.avatar = Singelton<SocialController>.Instance.GetAvatar (player);
	}
}
