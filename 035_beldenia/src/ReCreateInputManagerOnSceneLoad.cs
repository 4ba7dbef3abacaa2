/*
 * Declares an empty component with no fields or methods, so attaching it adds no behaviour.
 */
using Rewired;
using Rewired.Data;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReCreateInputManagerOnSceneLoad : MonoBehaviour
{
}
