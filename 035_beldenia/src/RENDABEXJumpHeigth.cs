/*
 * Loads the stored jump strength, default 2, into a slider on start and on each enable, and stores
 * slider values truncated to whole numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXJumpHeigth : MonoBehaviour
{
    [SerializeField]
    private Slider JumpStrength;

    void Start()
    {
        JumpStrength.value = PlayerPrefs.GetInt("JumpStrength", 2);
    }

    private void OnEnable()
    {
        JumpStrength.value = PlayerPrefs.GetInt("JumpStrength", 2);
    }

    public void SaveJumpHeigth(float value)
    {
        // The cast truncates, so a slider value of 2.7 is stored as 2.
        PlayerPrefs.SetInt("JumpStrength", (int) value);
    }
} 
