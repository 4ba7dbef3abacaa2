/*
 * Declares a MonoBehaviour with no members, so attaching it has no effect.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

public class RENDABEXForAndroid : MonoBehaviour
{
   

   
}
