/*
 * Hands the given path to Application.OpenURL to open it externally.
 */
using UnityEngine;

public class RENDABEXContentTools
{
    public static void OpenContent(string path)
    {        
        Application.OpenURL(path);
    }                   
}
