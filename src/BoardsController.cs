/*
 * Gives a set of board materials the textures for the current language, then assigns each child
 * renderer one of those materials at random; it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode] public class BoardsController : MonoBehaviour {
	public LocalizedTextures[] localizedTextures;
	public Material[] boardMaterials;
	
	void Start () {
		SetupBoards();
	}

	void SetupBoards() {
		int textureCount = 0;
		// Only the first matching language is used; with no match the materials keep their current
		// textures.
		for (int j=0; j<localizedTextures.Length; j++) {
			if (localizedTextures[j].language == Localize.Language) {
				textureCount = localizedTextures[j].texture.Length;
				for (int i=0; i<boardMaterials.Length; i++) {
					// Textures are reused cyclically: three textures over five materials give
					// textures 0, 1, 2, 0, 1.
					boardMaterials[i].mainTexture = localizedTextures[j].texture[i%textureCount];
				}
				break;
			}
		}
		print(textureCount+" materials");
		MeshRenderer[] boardRenderers = GetComponentsInChildren<MeshRenderer>();
		for (int i=0; i<boardRenderers.Length; i++) {
			boardRenderers[i].material = boardMaterials[Random.Range(0,boardMaterials.Length)];
		}
	}
	
	[System.Serializable] public class LocalizedTextures {
		public SystemLanguage language;
		public Texture[] texture;
	}
}
