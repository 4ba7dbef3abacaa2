/*
 * Acts as an event hub reached through its singleton instance. Each event has a matching public
 * method that raises it, checking for null first so raising with no subscriber does nothing.
 * Handlers run synchronously on the caller, in the order they subscribed. Events carry a model
 * index, three colour floats, a name string, radial button info or a chat message, or no argument.
 * Subscribers have to remove their handlers themselves.
 */
using System;
using UnityEngine;

public class RENDABEXCharacterEvents : RENDABEXSingleton<RENDABEXCharacterEvents>
{
    public event Action<int> onChangeCharModel;
    /// <summary>
    /// The int is passed through unchecked, so listeners that index sprite arrays need it in range.
    /// </summary>
    public void ChangeCharModel(int i)
    {
        if (onChangeCharModel != null)
        {
            onChangeCharModel(i);
        }
    }

    public event Action<float, float, float> onChangeCharColor;
    /// <summary>
    /// Passes the three colour components as given, without clamping.
    /// </summary>
    public void ChangeCharColor(float r, float g, float b)
    {
        if (onChangeCharColor != null)
        {
            onChangeCharColor(r, g, b);
        }
    }

    public event Action onReloadModel;
    public void ReloadModel()
    {
        if (onReloadModel != null)
        {
            onReloadModel();
        }
    }

    public event Action<string> onShowMyName;
    public void ShowMyName(string name)
    {
        if (onShowMyName != null)
            onShowMyName(name);
    }

    public event Action onLoadModelsDone;
    public void LoadModelsDone()
    {
        if (onLoadModelsDone != null)
        {
            onLoadModelsDone();
        }
    }

    public event Action onLoadAnnotationsMediaIsDone;
    public void LoadAnnotationsMediaIsDone()
    {
        if (onLoadAnnotationsMediaIsDone != null)
        {
            onLoadAnnotationsMediaIsDone();
        }
    }

    public event Action onOpenMenu;

    public void OpenMenu()
    {
        if (onOpenMenu != null)
        {
            onOpenMenu();
        }
    }

    public event Action onOpenPoiOverview;
    public void OpenPoiOverview()
    {
        if (onOpenPoiOverview != null)
        {
            onOpenPoiOverview();
        }
    }

    public event Action onCallAllPlayers;
    public void CallAllPlayers()
    {
        if (onCallAllPlayers != null)
        {
            onCallAllPlayers();
        }
    }

    /// <summary>
    /// The laser pointer and the select tool each have separate activation and deactivation events,
    /// each carrying the radial button info.
    /// </summary>
    public event Action<UltimateRadialButtonInfo> onActivLaserpointer;
    public void LaserpointerActiv(UltimateRadialButtonInfo ButtonInfo)
    {
        if (onActivLaserpointer != null)
        {
            onActivLaserpointer(ButtonInfo);
        }
    }

    public event Action<UltimateRadialButtonInfo> onInactivLaserpointer;
    public void LaserpointerInactiv(UltimateRadialButtonInfo ButtonInfo)
    {
        if (onInactivLaserpointer != null)
        {
            onInactivLaserpointer(ButtonInfo);
        }
    }

    public event Action<UltimateRadialButtonInfo> onActivSelectTool;
    public void SelectToolActiv(UltimateRadialButtonInfo ButtonInfo)
    {
        if (onActivSelectTool != null)
        {
            onActivSelectTool(ButtonInfo);
        }
    }

    public event Action<UltimateRadialButtonInfo> onInactivSelectTool;
    public void SelectToolInactiv(UltimateRadialButtonInfo ButtonInfo)
    {
        if (onInactivSelectTool != null)
        {
            onInactivSelectTool(ButtonInfo);
        }
    }

    public event Action<RENDABEXChatMessage> onQuarerexChatMessage;

    public void QuarerexChatMessage(RENDABEXChatMessage RENDABEXChatmessage)
    {
        if (onQuarerexChatMessage != null)
            onQuarerexChatMessage(RENDABEXChatmessage);
    }
}
