// The player as the game scene holds it: the "Player" object (tag "Player", layer 11) with its body, capsule,
// PlayerMovement (and the PlayerCamera with every movement state it drives), crosshair, sounds and death
// animation; the child "Waist" that turns with the view, its child "Camera" (the Camera) and the
// flashlight with its cone. The crosshair's icon lies on the UI's canvas, at the middle of the screen.
using System;
using Characters.Player;
using Characters.Player.MovementState;
using SaveGame;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the player standing at <paramref name="position"/>, looking along <paramref name="rotation"/>.
        /// The crosshair icon goes under <paramref name="canvas"/>, else under "/UI/Canvas" if the UI is built,
        /// else under a canvas of its own. With <paramref name="saveGuid"/> the player is tracked by the save game
        /// (a SaveGameManager must then be in the scene). Awake and OnEnable run once it is all set up, at the end of
        /// the outermost Engine.Build.
        /// </summary>
        public static GameObject Player(Vector3 position = default, Quaternion? rotation = null, Transform canvas = null, string saveGuid = null)
        {
            // The lambda assigns the built object to this local, and Player returns whatever was
            // assigned, so callers get the same instance that Engine.Build set up.
            GameObject player = null;
            Engine.Build(() => player = BuildPlayer(position, rotation, canvas, saveGuid));
            return player;
        }

        /// <summary>
        /// Builds the player in a fixed order: physics body, view hierarchy, flashlight, then the
        /// sound components ahead of PlayerMovement, then the crosshair, death animation and
        /// optional save tracking.
        /// </summary>
        static GameObject BuildPlayer(Vector3 position, Quaternion? rotation, Transform canvas, string saveGuid)
        {
            var player = Make("Player");
            player.tag = "Player";
            player.layer = 11;
            player.transform.position = position;

            var body = player.AddComponent<Rigidbody>();
            body.mass = 55f;
            // Frozen rotation keeps physics from tipping the capsule over, so the body only turns
            // when code turns it.
            body.freezeRotation = true;
            var capsule = player.AddComponent<CapsuleCollider>();
            capsule.height = 1.8f;
            capsule.radius = 0.3f;
            // The center sits at half the 1.8 height, so the capsule's bottom rests exactly on the
            // object's position and the position stands for the feet.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.sharedMaterial = new PhysicMaterial("PlayerFriction") { dynamicFriction = 0f, staticFriction = 0f };

            var waist = Make("Waist", player.transform);
            waist.transform.localPosition = new Vector3(0f, 0.9f, 0f);
            // The rotation is split: only its yaw turns the waist, and only its pitch (the camera
            // below) tilts the view, with roll dropped. For Euler(20, 90, 0) the waist turns 90
            // and the camera tilts 20. A pitch of -20 arrives as 340, since eulerAngles returns 0
            // to 360.
            waist.transform.localRotation = Quaternion.Euler(0f, (rotation ?? Quaternion.identity).eulerAngles.y, 0f);
            var eye = Make("Camera", waist.transform, typeof(AudioListener));
            // The MainCamera tag is what Unity's Camera.main looks up. Its eye ends up 0.9 + 0.85
            // = 1.75 above the feet.
            eye.tag = "MainCamera";
            eye.layer = 10;
            eye.transform.localPosition = new Vector3(0f, 0.85f, 0f);
            eye.transform.localRotation = Quaternion.Euler((rotation ?? Quaternion.identity).eulerAngles.x, 0f, 0f);
            var camera = eye.AddComponent<Camera>();
            camera.fieldOfView = 60f;
            camera.nearClipPlane = 0.05f;

            var flashlight = Make("FlashLight", eye.transform);
            // The flashlight sits a little right of and below the eye, so it moves and turns with
            // the view.
            flashlight.transform.localPosition = new Vector3(0.2f, -0.2f, 0f);
            var light = flashlight.AddComponent<Light>();
            light.type = LightType.Spot;
            light.range = 15f;
            light.intensity = 1.5f;
            // The spot light starts switched off.
            light.enabled = false;
            var cone = Make("FlashLightCone", flashlight.transform, typeof(FlashLightCone));
            // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts skip the cone.
            cone.layer = 2;
            cone.transform.localPosition = new Vector3(0f, 0f, 6f);
            // Unity reports trigger contacts only when a Rigidbody takes part. A kinematic one
            // lets the cone follow the flashlight instead of falling under physics.
            cone.AddComponent<Rigidbody>().isKinematic = true;
            var coneCollider = cone.AddComponent<BoxCollider>();
            coneCollider.isTrigger = true;
            // The 12-long box is centered 6 ahead, so it reaches from the flashlight out to 12
            // units along its view.
            coneCollider.size = new Vector3(4f, 4f, 12f);
            flashlight.AddComponent<FlashLight>().ConeCollider = coneCollider;

            // The sounds come first: they must read the landing before PlayerMovement clears the time in the air.
            AddSounds(player);
            // Each player gets its own PlayerCamera graph from NewPlayerCamera, so no movement
            // state is shared between two players.
            player.AddComponent<PlayerMovement>()._playerCamera = NewPlayerCamera();
            AddCrosshair(player, canvas);

            // The clip has no curves; it gives the death animation a name and a 2.5 second length.
            // playAutomatically is off, so it only plays when something asks for it by that name.
            var death = new AnimationClip { name = "playerDeathBite", length = 2.5f, legacy = true };
            var animation = player.AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.AddClip(death, death.name);

            // Without a guid the player has no Saveable and the save game does not see it.
            if (saveGuid != null) player.AddComponent<Saveable>().Guid = saveGuid;
            return player;
        }

        /// <summary>
        /// Every movement state the PlayerMovement switches between is set up here with its own
        /// data and step sounds.
        /// </summary>
        static PlayerCamera NewPlayerCamera() => new PlayerCamera
        {
            AirDrag = 0.5f,
            PickupableData = new PlayerPickupableData(),
            PlayerPickupableCandleData = new PlayerPickupableCandleData { PositionOffset = new Vector3(0.25f, -0.3f, 0.5f) },
            MovableData = new PlayerMovableData(),
            PickupablePlankData = new PlayerPickupablePlankData(),
            PuzzleModeData = new PlayerPuzzleModeData(),
            PlayerFPSMovement = new PlayerFPSMovement
            {
                SleepAtMovement = 0.001f,
                Sprint = new PlayerSprint
                {
                    SprintSpeed = 55f, SprintFOV = 70f, SprintFovChangeSpeed = 20f, RunSprintSpeedChangeSpeed = 60f,
                    SprintRunSpeedChangeSpeed = 60f, StrafeSprintSpeedMultiplyer = 0.7f, SprintHeadbobSidewaysAmount = 0.04f,
                    SprintHeadbobUpwardsAmount = 0.05f, SprintHeadbobSpeed = 10f, SprintHeight = 1.7f, SprintHeightChangeSpeed = 1f,
                    ResetHeightSpeed = 1f, AllowedAirTimeToContinueSprint = 0.3f, ResetFOVSpeed = 20f, HeadbobFadeInTime = 0.5f,
                },
                Crouch = new PlayerCrouch { CrouchSpeed = 15f, CrouchHeight = 1f, SetHeightSpeed = 3f, ResetHeightSpeed = 2f },
            },
            PlayerBalanceMovement = new PlayerBalanceMovement { StepSound = new SoundEvent { EventName = "Player/TreeStep" } },
            PlayerCutsceneMovement = new PlayerCutsceneMovement(),
            PlayerCrawlMovement = new PlayerCrawlMovement { StepSound = new SoundEvent { EventName = "Player/CrawlStep" } },
            PlayerShootMovement = new PlayerShootMovement { ForwardLookAmount = 10f, MaxRotationUpAngle = 30f, MaxRotationSidewaysAngle = 40f },
            PlayerLadderMovement = new PlayerLadderMovement
            {
                WoodStepSound = new SoundEvent { EventName = "Player/LadderWood" },
                MetallStepSound = new SoundEvent { EventName = "Player/LadderMetal" },
            },
            PlayerScreenshotMovement = new PlayerScreenshotMovement { Masks = ~(1 << 2) },
            PlayerInMenuState = new PlayerInMenuState(),
        };

        static void AddCrosshair(GameObject player, Transform canvas)
        {
            // The fallback runs in order: the given canvas, then a root "/UI/Canvas" found by
            // name, then a new canvas of its own. GameObject.Find returns null when nothing
            // matches, which the ?. guards.
            canvas = canvas ?? GameObject.Find("/UI/Canvas")?.transform;
            if (canvas == null)
            {
                canvas = Make("PlayerCanvas", null, typeof(Canvas)).transform;
                canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
            var icon = Make("Crosshair", canvas, typeof(Image));
            // Centering on the screen: for 1920x1080 the icon lands at (960, 540, 0).
            icon.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            var image = icon.GetComponent<Image>();
            // The crosshair image starts fully transparent.
            image.color = new Color(1f, 1f, 1f, 0f);

            var crosshair = player.AddComponent<PlayerCrosshair>();
            crosshair.AimIcon = icon;
            // The aim sprite is both the crosshair's AimTexture and the image's first sprite,
            // through a chained assignment.
            crosshair.AimTexture = image.sprite = Sprite("crosshair_aim");
            crosshair.CursorTexture = Sprite("crosshair_cursor");
            crosshair.InvestigateTexture = Sprite("crosshair_investigate");
            crosshair.InteractHandTexture = Sprite("crosshair_hand");
            crosshair.InteractFootstepsTexture = Sprite("crosshair_footsteps");
            crosshair.InteractLightTexture = Sprite("crosshair_light");
            crosshair.InteractUpArrowTexture = Sprite("crosshair_up");
            crosshair.InteractDownArrowTexture = Sprite("crosshair_down");
            crosshair.InteractLeftArrowTexture = Sprite("crosshair_left");
            crosshair.InteractRightArrowTexture = Sprite("crosshair_right");
            crosshair.InteractSidewaysArrowsTexture = Sprite("crosshair_sideways");
            crosshair.InteractRotationTexture = Sprite("crosshair_rotation");
            crosshair.InteractRotationRightTexture = Sprite("crosshair_rotation_right");
            crosshair.InteractRotationLeftTexture = Sprite("crosshair_rotation_left");
            crosshair.HandIconOffset = new Vector3(4f, -6f, 0f);
            crosshair.InvestigateIconOffset = new Vector3(0f, 4f, 0f);
        }

        /// <summary>
        /// Each call makes a fresh blank 64x64 texture named after the sprite, cut whole into a
        /// sprite pivoted at its center.
        /// </summary>
        static Sprite Sprite(string name)
        {
            var texture = new Texture2D(64, 64) { name = name };
            return UnityEngine.Sprite.Create(texture, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
        }

        static void AddSounds(GameObject player)
        {
            var steps = player.AddComponent<PlayerStepSound>();
            // Only the default surface has no physics material. Every other surface gets a new
            // material of its own name.
            steps.DefaultPhysicsMaterial = Surface("Default", null);
            steps.WaterPhysicsMaterial = Surface("Water", new PhysicMaterial("Water"));
            steps.TerrainPhysicsMaterial0 = Surface("Grass", new PhysicMaterial("Grass"));
            steps.TerrainPhysicsMaterial1 = Surface("Gravel", new PhysicMaterial("Gravel"));
            steps.TerrainPhysicsMaterial2 = Surface("Mud", new PhysicMaterial("Mud"));
            steps.TerrainPhysicsMaterial3 = Surface("Stone", new PhysicMaterial("Stone"));
            steps.ExtraPhycisMaterials = new[] { Surface("Wood", new PhysicMaterial("Wood")) };

            var sound = player.AddComponent<PlayerSound>();
            sound.MakePantingSound = true;
            // Each breath sound carries its own exhaustion amount, 1 for the light one and 6 for
            // the heavy one.
            sound.BreathSounds = new System.Collections.Generic.List<BreathSound>
            {
                new BreathSound { EventName = "Player/BreathLight", SoundLength = 1.2f, AtExhaustionAmount = 1f },
                new BreathSound { EventName = "Player/BreathHeavy", SoundLength = 0.9f, AtExhaustionAmount = 6f },
            };
            sound.LandSoundEvent = new SoundEvent { EventName = "Player/Land" };
            sound.JumpSoundEvent = new SoundEvent { EventName = "Player/Jump" };
            sound.HeartbeatSoundEvent = new SoundEvent { EventName = "Player/Heartbeat" };
        }

        /// <summary>
        /// The surface name builds its three step event names. "Gravel" gives
        /// "Footsteps/Gravel/Walk", "Footsteps/Gravel/Run" and "Footsteps/Gravel/Crouch".
        /// </summary>
        static PlayerSoundMaterial Surface(string name, PhysicMaterial material)
        {
            var surface = ScriptableObject.CreateInstance<PlayerSoundMaterial>();
            surface.name = name;
            surface.PhysicMaterial = material;
            surface.Walk = new SoundEvent { EventName = "Footsteps/" + name + "/Walk" };
            surface.Run = new SoundEvent { EventName = "Footsteps/" + name + "/Run" };
            surface.Crouch = new SoundEvent { EventName = "Footsteps/" + name + "/Crouch" };
            return surface;
        }
    }
}
