/*
 * On start, finds the native window titled with the product name through user32 and retitles it
 * with the product name plus the major and minor version, logging any exception instead of
 * throwing.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class RENDABEXWindowTitleManager : MonoBehaviour
{
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(System.IntPtr hwnd, string lpString);
    [DllImport("user32.dll")]
    public static extern System.IntPtr FindWindow(string className, string windowName);

    void Start()
    {
        try
        {
            IntPtr handle = FindWindow (null, Application.productName);
            string[] ver = Application.version.Split('.');
            // A version of "2" becomes "2.0", while "1.4.7" is shown as "1.4".
            if (ver.Length < 2){
                ver = new string[] { ver[0], "0" };
            }
            SetWindowText (handle, Application.productName+" "+ver[0]+"."+ver[1]); 
        }
        catch (Exception e)
        {
            Debug.LogError("Error at set Window Title : " + e.Message);
        }
    }
}
