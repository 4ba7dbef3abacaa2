using UnityEngine;

public static class RENDABEXDeviceCheck
{
    //only used in Editor Mode, to chose a devicetype
    public static bool isTablet = false;

    /// <summary>
    /// calculate the physical size of the display
    /// </summary>
    /// <returns>diagonal in inch</returns>
    private static float DeviceDiagonalSizeInInches()
    {
        // Screen.dpi can be 0 when it is unknown, and the division then gives infinity or NaN.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        return diagonalInches;
    }

    /// <summary>
    /// Always returns Tablet; neither isTablet nor the diagonal size is used.
    /// </summary>
    public static device_Type GetDevice_Type()
    {
        device_Type device;
        device = device_Type.Tablet;

        return device;
    }
}

/// <summary>
/// The kind of device the program runs on; Mobile is the name the lobby uses for a phone.
/// </summary>
public enum device_Type
{
    Phone,
    Tablet,
    Mobile = Phone
}
