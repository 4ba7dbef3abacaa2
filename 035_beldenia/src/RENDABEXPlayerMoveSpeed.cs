/*
 * Turns a slider step into the local player's movement speed and saves the step in PlayerPrefs,
 * restoring it on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXPlayerMoveSpeed : MonoBehaviour
{



    [SerializeField] Slider moveSpeedSlider;

    [SerializeField] float sliderMultiplier = 3f;

    float[] speedrange = new[] { 0.5f, 1f, 2f, 3f, 4f, 6f, 8f };

    public void OnValueChanged(float value)
    {
        float moveSpeed;
        // Slider values 1 to 7 pick from speedrange; with the default multiplier, value 4 gives 3
        // × 3 = 9. The value is truncated to an int, and anything below 1 or above 7 indexes
        // outside the array.
        moveSpeed = speedrange[(int)value - 1] * sliderMultiplier;

        GameObject Player = RENDABEXNetworkManager.RENDABEXSingelton.localPlayer;
        if (Player != null)
        {
            RENDABEXPlayerController playerController = Player.GetComponent<RENDABEXPlayerController>();
            if (playerController)
            {
                playerController.moveSpeed = moveSpeed;
            }

        }

        // The slider step is stored, not the computed speed, so OnEnable can put the slider back
        // at the same position.
        PlayerPrefs.SetFloat("MoveSpeed", value);
        PlayerPrefs.Save();
    }

    private void OnEnable()
    {
        moveSpeedSlider.value = PlayerPrefs.GetFloat("MoveSpeed", 4f);
    }
}
