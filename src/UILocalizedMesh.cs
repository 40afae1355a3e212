/*
 * Sets the MeshFilter's mesh to the entry for the current language at Start and on every language
 * switch, and unsubscribes on destroy. The first matching entry wins; with no match, the mesh is
 * left as it is.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILocalizedMesh : MonoBehaviour {
	[System.Serializable]
	public class LocalizedMesh {
		public SystemLanguage language;
		public Mesh mesh;
	}
	
	public LocalizedMesh[] localizedMeshes;
	
	public MeshFilter meshFilter {
		get {
			return GetComponent<MeshFilter>();
		}
	}
	
	void Start() {
		ApplyLocalizedMesh(Localize.Language);
		Localize.LanguageSwitchEvent += ApplyLocalizedMesh;
	}

	void OnDestroy() {
		Localize.LanguageSwitchEvent -= ApplyLocalizedMesh;
	}
	
	public void ApplyLocalizedMesh(SystemLanguage language) {
		foreach(var mesh in localizedMeshes) {
			if(mesh.language == language) {
				meshFilter.mesh = mesh.mesh;
				break;
			}
		}
	}
}
