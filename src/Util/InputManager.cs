/*
 * Locks the cursor while the window is active and no menu is open, releases it when a menu
 * appears, and detects attached gamepads by the length of their names. Update recomputes InMenu
 * from IsMainMenu and GUIWindowHandler, then decides whether to lock or release. The flags
 * _cursorLocked and _windowActive are shared by every path. In the editor, window focus is ignored
 * and the Cancel and Interact buttons toggle the lock instead. Other code reads IsInGame and
 * InFPSMode through the static Instance, which is set in Start.
 */
using Game;
using UI;
using UnityEngine;

namespace Util
{
	public class InputManager : MonoBehaviour
	{
		#region Fields
		public bool IsMainMenu;
		public static InputManager Instance;

		/// <summary>
		/// A joystick name whose length equals one of these counts marks a controller of that kind;
		/// only the length is compared.
		/// </summary>
		private const int PSControllerLength = 19;
		private const int XboxControllerLength = 33;
        private bool _hasPSController;
		private bool _hasXboxController;

		private bool _cursorLocked;
		private bool _windowActive;
		#endregion

		#region Mthods
		private void Start()
		{
			Instance = this;

			CheckForControllers();

		    // Runs the focus handler once with the present focus, so a focused build locks the
		    // cursor right away.
		    OnApplicationFocus(Application.isFocused);

            // In the editor the focus handler does nothing, so the cursor begins released until
            // Interact is pressed.
            if (Application.isEditor)
                _cursorLocked = false;
		}

		private void Update()
		{
			// InMenu must be refreshed before UpdateCursorLock, which reads it.
			InMenu = IsMainMenu || GUIWindowHandler.Instance.HasWindowOpen;

            UpdateCursorLock();
		}

        private void UpdateCursorLock()
        {
            // Lock and release cannot both happen in one frame, because locking needs
            // _cursorLocked false and releasing needs it true.
            if (ShouldLockCursor())
            {
                LockCursor();
            }
            else if (ShouldReleaseCursor())
            {
                ReleaseCursor();
            }

            if (Application.isEditor)
            {
                InEditorUpdate();
            }
        }

        private bool ShouldReleaseCursor()
        {
            return _cursorLocked && InMenu;
        }

        private bool ShouldLockCursor()
        {
            return _windowActive && !_cursorLocked && !InMenu;
        }

		private void InEditorUpdate()
		{
			// Cancel only releases outside menus, and it also marks the window inactive, so
			// ShouldLockCursor won't relock until Interact is pressed.
			if (_cursorLocked && LRInput.GetButtonDown("Cancel") && !InMenu)
			{
                _windowActive = false;
                ReleaseCursor();
			}

            if (!_cursorLocked && !InMenu && LRInput.GetButtonDown("Interact"))
            {
                _windowActive = true;
                LockCursor();
            }
		}

		private void ReleaseCursor()
		{
			_cursorLocked = false;
		    // Outside the editor, a released cursor stays confined to the window; in the editor it
		    // is freed entirely.
		    Cursor.lockState = Application.isEditor ? CursorLockMode.None : CursorLockMode.Confined;
			Cursor.visible = true;
		}

		private void LockCursor()
		{
			_cursorLocked = true;
            Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			// Locking also marks the window active, so both the editor Interact path and regaining
			// focus count as active.
			_windowActive = true;
		}

		public void CheckForControllers()
		{
			// Both flags are cleared first, so a repeat call drops controllers that are no longer
			// listed.
			_hasPSController = false;
			_hasXboxController = false;
			var controllers = Input.GetJoystickNames();
			foreach (string s in controllers)
			{
				if (s.Length == PSControllerLength)
					_hasPSController = true;

				if (s.Length == XboxControllerLength)
					_hasXboxController = true;
			}
		}

		private void OnApplicationFocus(bool hasFocus)
		{
		    if (!Application.isEditor)
		    {
                // Losing focus only clears _windowActive and leaves the cursor as it is;
                // ShouldLockCursor then refuses to relock until focus returns.
                _windowActive = hasFocus;
		        if (hasFocus)
		        {
                    LockCursor();
		        }
		    }
		}

		public bool HasController
		{
			get
			{
				return _hasXboxController || _hasPSController;
			}
		}

		public bool IsInGame
		{
			get
			{
				// With a controller attached, the game counts as in game even with the cursor
				// unlocked, but only while the window is active.
				return (HasController || _cursorLocked) && _windowActive;
			}
		}

		public bool InFPSMode
		{
			get
			{
				return IsInGame && !InMenu;
			}
		}

        public bool InMenu
        {
            get;
            private set;
        }
		#endregion
	}
}
