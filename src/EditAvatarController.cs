/*
 * Checks the typed player name with the service each time the text changes and keeps Save disabled
 * until the answer arrives. The panel moves down 5 units while enabled and back up on disable.
 */
using UnityEngine;

public class EditAvatarController : MonoBehaviour {

	public UITextField textField;
	public TextMesh hint;
	public UIButton saveButton;
	private string lastCheckedName;

	private void OnEnable () {
		this.textField.text = Singelton<SocialController>.Instance.player.name;
		this.lastCheckedName = null;
		this.transform.position += new Vector3 (0, -5, 0);
	}

	private void OnDisable () {
		this.transform.position += new Vector3 (0, 5, 0);
	}

	private void Update () {
		var playerName = this.textField.text;

		if (playerName != this.lastCheckedName) {
			this.lastCheckedName = playerName;
			this.saveButton.uiComponent.Enabled = false;

			Singelton<ServiceClient>.Instance.CheckPlayerName (playerName, (JSONResult<bool> result) => {
				// Drops answers for names that were edited after the request, so only the latest
				// check sets the button.
				if (playerName != this.lastCheckedName) {
					return;
				}

				if (result.alert != null) {
					this.hint.text = result.alert.message;
				}

				this.saveButton.uiComponent.Enabled = result.payload;
			});
		}
	}
}
