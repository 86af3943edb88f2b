/*
 * Connects the game to GOG Galaxy when it is constructed outside the editor. It registers itself
 * for overlay visibility events and a nested AuthResponder for sign-in events, then starts
 * sign-in, and Initilized records whether all of that succeeded. OverlayManager creates it in
 * Awake and, while Initilized is true, calls Update every frame and forwards achievement unlocks
 * to it. Update is what lets Galaxy deliver the listener callbacks. Showing the overlay pauses the
 * game through Time.timeScale, and hiding it resumes the game only if the overlay was the thing
 * that paused it.
 */
using Galaxy.Api;
using UnityEngine;

namespace Director.Achievements
{
    /// <summary>
    /// Initilize an connection with an authenticator
    /// </summary>
    public class GogHandler : IOverlayVisibilityChangeListener
    {
        public string clientID = "YOUR_GOG_CLIENT_ID";
        public string clientSecret = "YOUR_GOG_CLIENT_SECRET";

        /// <summary>
        /// Receives the auth callbacks, which arrive on later frames during ProcessData.
        /// </summary>
        private AuthResponder authResponder = new AuthResponder();

        private static GogHandler Instance;

        private bool _gameWasPaused;

        /// <summary>
        /// Initilize an connection with an authenticator
        /// </summary>
        public GogHandler()
        {
            // Set before the editor check, because the overlay callback reads _gameWasPaused
            // through Instance.
            Instance = this;
            // In the editor no Galaxy call is made, so OverlayManager skips Update and unlocks for
            // this handler.
            if (Application.isEditor)
            {
                Initilized = false;
                return;
            }
            try
            {

                InitParams initParams = new InitParams(clientID, clientSecret);

               GalaxyInstance.Init(initParams);

                GalaxyInstance.ListenerRegistrar().Register(
               GalaxyTypeAwareListenerOverlayVisibilityChange.GetListenerType(), this);
                GalaxyInstance.ListenerRegistrar().Register(
                    GalaxyTypeAwareListenerAuth.GetListenerType(), authResponder);

                // The result of sign-in arrives later, through AuthResponder.
                GalaxyInstance.User().SignIn(false);

                Initilized = true;
            }
            catch (GalaxyInstance.Error error)
            {
                // A failed init is logged and leaves Initilized false, so the handler stays
                // unused.
                Debug.LogException(error);
                Initilized = false;
            }
        }

        /// <summary>
        /// Wether or not the Galaxy API is initilized
        /// </summary>
        public bool Initilized { get; set; }

        ~GogHandler()
        {
            // Unregistering and shutdown happen only after a successful init.
            if (Initilized)
            {
                GalaxyInstance.ListenerRegistrar().Unregister(
                    GalaxyTypeAwareListenerOverlayVisibilityChange.GetListenerType(), this);

                GalaxyInstance.Shutdown(false);
                Instance = null;
            }
        }

        /// <summary>
        /// Called by GalaxyAPI when the GOG overlay is vissible or hidden
        /// </summary>
        /// <param name="overlayVisible"></param>
        public override void OnOverlayVisibilityChanged(bool overlayVisible)
        {
            base.OnOverlayVisibilityChanged(overlayVisible);
            if (overlayVisible)
            {
                // A near-zero timeScale is treated as already paused. For example, opening the
                // overlay at timeScale 0 sets the flag, so closing it leaves the game paused.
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

        public void Update()
        {
            GalaxyInstance.ProcessData();
        }

        public void UnlockAchievement(string achievementId)
        {
            // Unlocks requested before sign-in completes are dropped without retry.
            if(!GalaxyInstance.User().SignedIn())
                return;

            GalaxyInstance.Stats().SetAchievement(achievementId);
            // SetAchievement only marks the achievement; this call stores it.
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }

                /// <summary>
        /// Called by GalaxyApi when successfully connected to server
        /// </summary>
        public class AuthResponder : IAuthListener
        {
            public override void OnAuthSuccess()
            {
                if (Build.Developer.IsDeveloper)
                    Debug.Log("Gog Auth Success!");
                // Loads the user's stats after a successful sign-in, before any achievement is
                // set.
                GalaxyInstance.Stats().RequestUserStatsAndAchievements();
            }

            public override void OnAuthFailure(FailureReason failureReason)
            {
                if (Build.Developer.IsDeveloper)
                    Debug.LogWarning("Gog Auth Failed!");
            }

            public override void OnAuthLost()
            {
                if (Build.Developer.IsDeveloper)
                    Debug.LogWarning("Gog Auth Lost!");
            }
        }
    }
}
