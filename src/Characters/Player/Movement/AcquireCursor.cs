/*
 * Two cursor-capture policies that CursorLock polls each frame. The game policy holds the cursor
 * whenever no GUI window is open. The other needs a left click to capture and releases on menus
 * or, in the editor, on the Cancel button.
 */
using Game.Options;
using Rewired;
using UI;
using UnityEngine;

namespace Characters.Player.Movement
{
  class AcquireCursorGame : IAcquireCursor
  {
    private GUIWindowHandler _windowHandlder;

    public AcquireCursorGame(GUIWindowHandler windowHandlder)
    {
      _windowHandlder = windowHandlder;
    }

    public void SetAcquired(bool acquired)
    {
      if (acquired)
      {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
      }
      else if (Cursor.lockState != CursorLockMode.None)
      {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
      }
    }

    public bool WantsAcquire()
    {
      return !WantsExit();
    }

    public bool WantsExit()
    {
      return _windowHandlder.HasWindowOpen;
    }
  }

  class AcquireCursorUnity : IAcquireCursor
  {
    private bool _isActive;

    private GUIWindowHandler _windowHandler;

    /// <summary>
    /// Set when a window opens while the cursor is held, so that closing the window recaptures the
    /// cursor without a click.
    /// </summary>
    private bool softExit;
    
    public AcquireCursorUnity(GUIWindowHandler windowHandler)
    {
      _windowHandler = windowHandler;
      _isActive = true;
    }

    public void SetAcquired(bool acquired)
    {
      if (acquired)
      {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        _isActive = true;
      }
      else if (_isActive || !_windowHandler.HasWindowOpen)
      {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        _isActive = false;
      }
    }

    public bool WantsAcquire()
    {
      return !_windowHandler.HasWindowOpen && (Input.GetMouseButtonDown(0) || softExit);
    }

    public bool WantsExit()
    {
      if (_windowHandler.HasWindowOpen)
      {
        // CursorLock calls this only while the cursor counts as held, so softExit records whether
        // it was captured at the moment the window opened.
        softExit = _isActive;
        return true;
      }
      softExit = false;
      return (_isActive && (_windowHandler.IsInMenu() || (Application.isEditor && Input.GetButtonDown("Cancel") && !_windowHandler.HasWindowOpen)));
    }
  }
}
