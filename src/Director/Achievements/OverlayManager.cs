using UnityEngine;

namespace Director.Achievements
{
    /// <summary>
    /// Manager for handeling IO between specific platforms and the game
    /// </summary>
    public class OverlayManager : MonoBehaviour
    {
        public static OverlayManager Instance;
        
#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
        private SteamHandler _steamHandler;
#endif

        private GogHandler _gogHandler;


#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
        private bool UseSteam
        {
            get { return _steamHandler != null && _steamHandler.Initilized; }
        }
#endif


        private bool UseGOG
        {
            get { return _gogHandler != null && _gogHandler.Initilized; }
        }

        /// <summary>
        /// Destroys any other instances of this.
        /// </summary>
        public void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);

#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
            _steamHandler = new SteamHandler();
#endif
            _gogHandler = new GogHandler();
        }

        /// <summary>
        /// Cleans up the instance.
        /// </summary>
        private void OnDestroy()
        {
            if (Instance == this)
            {
#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
                _steamHandler = null;
#endif
                _gogHandler = null;
                Instance = null;
            }
        }

        /// <summary>
        /// Unity message, Update will be called once per frame while it exists.
        /// </summary>
        public void Update()
        {
#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
            if (UseSteam)
            {
                _steamHandler.Update();
            }
#endif
            if (UseGOG)
            {
                _gogHandler.Update();
            }
        }

        /// <summary>
        /// Unlock an achievement and send status to the used platform(s)
        /// </summary>
        /// <param name="achievementId">Achievement to unlock</param>
        public static void UnlockAchievement(string achievementId)
        {
#if !(UNITY_PS4 || UNITY_XBOXONE || UNITY_WIIU)
            if (Instance.UseSteam)
            {
                Instance._steamHandler.UnlockAchievement(achievementId);
            }
#endif
            if (Instance.UseGOG)
            {
                Instance._gogHandler.UnlockAchievement(achievementId);
            }
        }
    }
}
