/*
 * A per-frame capture state machine over an IAcquireCursor. WantsAcquire is asked only while the
 * cursor is released and WantsExit only while it is held, so each Update makes at most one
 * transition before passing the state to SetAcquired.
 */
using UnityEngine;

namespace Characters.Player.Movement
{
  public class CursorLock
  {
    public bool _acquried;
    private readonly IAcquireCursor _cursorImplementation;

    public CursorLock(IAcquireCursor cursorImplementation)
    {
      _cursorImplementation = cursorImplementation;
    }

    public bool Acquired => _acquried;

    public void Update()
    {
      if (!_acquried && _cursorImplementation.WantsAcquire())
      {
        _acquried = true;
      }
      else if (_acquried && _cursorImplementation.WantsExit())
      {
        _acquried = false;
      }
      _cursorImplementation.SetAcquired(_acquried);
    }
  }
}
