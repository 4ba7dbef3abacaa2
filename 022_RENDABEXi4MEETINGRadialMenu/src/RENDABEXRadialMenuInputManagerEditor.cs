/*
 * Empty component marked to run in edit mode as well as play.
 */
using UnityEngine;

namespace RENDABEX.i4MEETING.RadialMenu
{ 
	[ExecuteInEditMode]
	public class RENDABEXRadialMenuInputManagerEditor : MonoBehaviour {

	}
}
