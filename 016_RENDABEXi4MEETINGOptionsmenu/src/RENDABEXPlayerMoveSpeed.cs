/*
 * Turns a slider step into a walking speed, applies it to the local player's IPlayer if there is
 * one, and stores the raw step under "MoveSpeed". OnEnable restores the slider from that saved
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Utility;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXPlayerMoveSpeed : MonoBehaviour
	{
		[SerializeField]
		private Slider moveSpeedSlider;

		[SerializeField]
		private float sliderMultiplier = 3f;

		/// <summary>
		/// Indexed by step minus one, so the slider must produce whole steps from 1 to 7.
		/// </summary>
		private static float[] speedrange = { 0.5f, 1f, 2f, 3f, 4f, 6f, 8f };

		/// <summary>
		/// The walking speed for a slider step; the player applies the saved step with it at start.
		/// </summary>
		public static float SpeedFromStep(float value, float sliderMultiplier = 3f)
		{
			// Example: step 4 gives speedrange[3] = 3 times the multiplier 3, so a speed of 9. A
			// fractional step is truncated by the cast, so 2.7 uses index 1.
			return speedrange[(int)value-1] * sliderMultiplier;
		}

		public void OnValueChanged(float value)
		{
			float newSpeed = SpeedFromStep(value, sliderMultiplier);

			GameObject player = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer;

			if(player != null)
			{
				var iPlayer = player.GetComponent<RENDABEX.i4MEETING.Interface.IPlayer>();

				if(iPlayer != null)
				{
					iPlayer.PlayerSpeed = newSpeed;
				}
			}

			// The step is saved, not the speed, so SpeedFromStep must map it again on load.
			PlayerPrefs.SetFloat("MoveSpeed", value);
			PlayerPrefs.Save();
		}

		private void OnEnable()
		{
			// The default step of 4 corresponds to a speed of 9 with the default multiplier.
			moveSpeedSlider.value =
										PlayerPrefs.GetFloat("MoveSpeed", 4f);
		}

		
	}
}
