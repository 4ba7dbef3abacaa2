/*
 * Chooses which controller model to show: the first model by default, or the second model plus
 * transform set 1 on the controller manager when a connected joystick name contains the given
 * substring. The check runs once in Start.
 */
using UnityEngine;

public class RENDABEXOculusMapping : MonoBehaviour
{
    [SerializeField]
    private GameObject OculusTouchV1Model;
    [SerializeField]
    private GameObject OculusTouchV2Model;

    // Start is called before the first frame update
    void Start()
    {
        if (OculusTouchV1Model != null)
        {
            OculusTouchV1Model.SetActive(true);
        }
        if (OculusTouchV2Model != null)
        {
            OculusTouchV2Model.SetActive(false);
        }

        var joysticks = Input.GetJoystickNames();

        foreach (var controller in joysticks)
        {
            if (controller.Contains("Quest2"))
            {
                // Any matching name switches. The transform set changes only if a controller
                // manager sits on this same object.
                if(GetComponent<RENDABEXControllerManager>() != null)
                {
                    GetComponent<RENDABEXControllerManager>().ChangeControllerTransforms(1);
                }
                

                if (OculusTouchV1Model != null)
                {
                    OculusTouchV1Model.SetActive(false);
                }
                if (OculusTouchV2Model != null)
                {
                    OculusTouchV2Model.SetActive(true);
                }

            }
        }
    }
}
