/*
 * Shows a message window that GenerateWindow configures by level. Info and Warning get a single OK
 * button that destroys the window. Request gets Yes and No buttons; the answer is passed to
 * RENDABEXRadialEvents.GetAskedForPort before the window is destroyed. While the window exists it
 * keeps the cursor free and visible, and answering a request locks and hides it again.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXAnfrageFenster : MonoBehaviour
{
    //Colors of the head
    [Header("Color")]
    [SerializeField] private Color infoColor;
    [SerializeField] private Color warningColor;

    //Text boxes
    [Header("TextBox")]
    [SerializeField] private Text headText;
    [SerializeField] private Text bodyText;

    //GameObjects of the buttons
    [Header("Buttons")]
    [SerializeField] private GameObject okeyButton;
    [SerializeField] private GameObject yesButton;
    [SerializeField] private GameObject noButton;

    private string fenster;
    private bool answer;


    /// <summary>
    /// Runs after AnswerYes or AnswerNo because GenerateWindow adds those listeners first, so
    /// answer already holds the choice.
    /// </summary>
    public void CAP_Answer()
    {
        RENDABEXRadialEvents.GetAskedForPort(answer);
        // destroy window after answer 
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        CloseWindow();
    }

    public void CloseWindow()
    {
        Destroy(gameObject);
    }

    public void AnswerYes()
    {
        answer = true;
    }

    public void AnswerNo()
    {
        answer = false;
    }

    /// <summary>
    /// Reapplied every frame so the cursor stays free and visible even if something else locks it
    /// while the window is open.
    /// </summary>
    private void Update()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void GenerateWindow(string infoLevel, string text)
    {
        yesButton.SetActive(false);
        noButton.SetActive(false);
        okeyButton.SetActive(false);
        // An infoLevel other than the three cases leaves every button hidden and the header colour
        // unchanged; the body text is still set.
        switch (infoLevel)
        {
            case "Info":
                // The header colour is set on the Image of the head text's parent, not on the text
                // itself.
                headText.transform.parent.GetComponent<Image>().color = infoColor;
                okeyButton.SetActive(true);
                okeyButton.GetComponent<Button>().onClick.AddListener(CloseWindow);
                break;
            case "Warning":
                headText.transform.parent.GetComponent<Image>().color = warningColor;
                okeyButton.SetActive(true);
                okeyButton.GetComponent<Button>().onClick.AddListener(CloseWindow);
                break;
            case "Request":
                headText.transform.parent.GetComponent<Image>().color = infoColor;
                yesButton.SetActive(true);
                yesButton.GetComponent<Button>().onClick.AddListener(AnswerYes);
                yesButton.GetComponent<Button>().onClick.AddListener(CAP_Answer);
                noButton.SetActive(true);
                noButton.GetComponent<Button>().onClick.AddListener(AnswerNo);
                noButton.GetComponent<Button>().onClick.AddListener(CAP_Answer);
                break;
        }
        bodyText.text = text;
        fenster = infoLevel;
    }
}
