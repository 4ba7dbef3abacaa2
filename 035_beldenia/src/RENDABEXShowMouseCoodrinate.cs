/*
 * Empty MonoBehaviour whose only member is a public parameterless constructor with no body.
 */
using UnityEngine;

public class RENDABEXShowMouseCoodrinate : MonoBehaviour {
	public RENDABEXShowMouseCoodrinate() {
	}
}
