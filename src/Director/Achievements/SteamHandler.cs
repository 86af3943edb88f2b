using System;
using UnityEngine;

namespace Director.Achievements
{
    /// <summary>
    /// Handles Steam API features such as Achievements and Overlay.
    /// </summary>
    public class SteamHandler
    {
        private static SteamHandler Instance;

        private bool _gameWasPaused;
        private Steamworks.Callback<Steamworks.GameOverlayActivated_t> _overlayCallback;

        public SteamHandler()
        {
            Instance = this;
            // In the editor Steam is not started and UseSteam stays false.
            if (Application.isEditor)
            {
                Initilized = false;
                return;
            }

            bool steamInitilized = Steamworks.SteamAPI.Init();
            if(!steamInitilized || !SteamManager.Initialized)
            {
                Initilized = false;
                return;
            }
            // Registers for overlay open and close, which pauses and resumes the game the same way
            // as for GOG; kept in a field, since Steamworks.NET unregisters a collected callback.
            _overlayCallback = Steamworks.Callback<Steamworks.GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            // User stats are requested up front, since Steam ignores SetAchievement until they
            // have loaded.
            Steamworks.SteamUserStats.RequestUserStats(Steamworks.SteamUser.GetSteamID());

            Initilized = true;
        }

        /// <summary>
        /// Wether or not the Steam API is initilized
        /// </summary>
        public bool Initilized { get; set; }

        ~SteamHandler()
        {
            if (Initilized)
            {
                Steamworks.SteamAPI.Shutdown();
            }
        }

        /// <summary>
        /// Callback Overlayed has been either opend or closed
        /// </summary>
        /// <param name="pCallback"></param>
        private static void OnGameOverlayActivated(Steamworks.GameOverlayActivated_t pCallback)
        {
            // m_bActive is nonzero while the overlay is open; an existing pause is remembered so
            // that closing the overlay does not unpause it.
            if (pCallback.m_bActive != 0)
            {
                if (Time.timeScale < 0.01f)
                {
                    Instance._gameWasPaused = true;
                }
                else
                {
                    Instance._gameWasPaused = false;
                    Time.timeScale = 0;
                }
            }
            else if (!Instance._gameWasPaused)
            {
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// Processes the callback
        /// </summary>
        public void Update()
        {
            // Steam callbacks, including the overlay one, only fire when this is pumped each
            // frame.
            Steamworks.SteamAPI.RunCallbacks();
        }

        /// <summary>
        /// Unlocks an achievement
        /// </summary>
        /// <param name="achievementId">The ID of the achievement</param>
        public void UnlockAchievement(string achievementId)
        {
            try
            {
                Steamworks.SteamUserStats.SetAchievement(achievementId);
                // StoreStats uploads the unlock; without it, the change stays local.
                Steamworks.SteamUserStats.StoreStats();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
}
