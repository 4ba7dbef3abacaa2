/*
 * While this object is enabled, Rewired player 0 uses only the map rule set tagged UI; disabling
 * or destroying it switches back to the GAME rule set.
 */
using UnityEngine;
using Rewired;

public class RENDABEXRewiredUIEnabler : MonoBehaviour
{
    Player _player;

    private void OnEnable()
    {
        try
        {
            if (_player == null)
            {
                _player = ReInput.players.GetPlayer(0);
            }

            // Find returns null when no rule set carries the tag, which throws here; the catch
            // then clears _player, so OnDisable and OnDestroy do nothing.
            _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = false;
            _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = true;

            _player.controllers.maps.mapEnabler.Apply();
        }
        catch
        {
            _player = null;
        }
    }

    private void OnDisable()
    {
        if(_player == null)
        {
            return;
        }
        // Both switch-back methods disable UI before enabling GAME and only take effect once Apply
        // runs.
        _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = false;
        _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;

        _player.controllers.maps.mapEnabler.Apply();
    }

    private void OnDestroy()
    {
        if (_player == null)
        {
            return;
        }
        _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "UI").enabled = false;
        _player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled = true;

        _player.controllers.maps.mapEnabler.Apply();
    }
}
