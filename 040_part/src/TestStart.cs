/*
 * Keeps the first awakened component as a static instance, stores a passed root object, and
 * returns the template set.
 */
using UnityEngine;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations;

public partial class TestStart : MonoBehaviour {
	public TestStart() {
		jsonFilePath = "";
	}

	void Awake() {
		// Later components leave the stored instance unchanged.
		if (instance == null) {
			instance = this;
		}
	}

	public void RunXRAnnotation(GameObject _rootObject) {
		rootObject = _rootObject;
	}

	public PrefabSetSCO GetPrefabSetSCO() {
		return annotationTemplates;
	}
}
