// Stand-in for Rewired's InputManager_Base (Guavaman Enterprises): the MonoBehaviour that a scene holds to start
// Rewired. On Awake it asks the derived class for the platform and the external tools, gives player 0 the default
// maps of its data (userData, set in the scene), loads the saved user data over them (the bindings that
// userDataStore.Save wrote) and marks ReInput ready; on destroy ReInput is no longer ready.
using UnityEngine;

namespace Rewired
{
    public abstract class InputManager_Base : MonoBehaviour
    {
        protected Platforms.EditorPlatform editorPlatform;
        protected Platforms.Platform platform;
        protected Platforms.WebplayerPlatform webplayerPlatform;
        protected bool isEditor;
        Utils.Interfaces.IExternalTools _externalTools;
        public Data.UserData userData = new Data.UserData();

        protected abstract void DetectPlatform();
        protected abstract void CheckRecompile();
        protected abstract Utils.Interfaces.IExternalTools GetExternalTools();

        void Awake()
        {
            DetectPlatform();
            _externalTools = GetExternalTools();
            userData.LoadDefaultMaps();
            ReInput.userDataStore.Load();
            ReInput.isReady = true;
        }

        void Update()
        {
            if (isEditor) CheckRecompile();
        }

        void OnDestroy() => ReInput.isReady = false;
    }
}

namespace Rewired.Platforms
{
    public enum Platform { Unknown, Windows }
    public enum EditorPlatform { None }
    public enum WebplayerPlatform { None }
}
