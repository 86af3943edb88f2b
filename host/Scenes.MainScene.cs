// What "mainScene" holds, the scene that GameLoader loads first when a game starts or continues (the chapter's scenes
// come on top of it): the options, the cursor's input manager, the save game with the persistent objects it can bring
// back, the player, the /Director (the Manuscriptor with the game's chapters and its scene loader; the UI gives it the
// inventory) and the in-game /UI with its windows, texts, fades and icons.
using Director.Manuscript;
using SaveGame;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void MainScene() => MainScene(null);

        /// <summary>
        /// Builds the game scene's objects (inside a scene builder or Engine.Build) with these chapters (null: the
        /// game's first chapter stands in), the player where it starts and the prefabs of the objects that the save
        /// game can bring back. Returns the player.
        /// </summary>
        public static GameObject MainScene(ManuscriptData[] chapters, Vector3 playerAt = default, Quaternion? facing = null,
            params PersitantGameObject[] persistent)
        {
            Options();
            Make("InputManager", null, typeof(Util.InputManager));
            SaveGame(persistent);
            var player = Player(playerAt, facing, saveGuid: "Player");
            Director(player.GetComponentInChildren<Camera>().transform, chapters);
            // The UI gives the Director its inventory; on the UI's canvas, the icon that turns while scenes stream in.
            var ui = GameUI();
            Make("LoadingIcon", ui.Canvas.transform, typeof(Image), typeof(Animator), typeof(LoadingIcon));
            return player;
        }

        // The ground that the "terrain" scene gives the game's world (its terrain asset is not part of the project).
        static void Terrain()
        {
            var ground = Make("Terrain", null, typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = new Vector3(2000f, 1f, 2000f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
        }

        /// <summary>The save game's manager, which brings back the saved copies of these prefabs.</summary>
        public static SaveGameManager SaveGame(params PersitantGameObject[] persistent)
        {
            var manager = Make("SaveGameManager").AddComponent<SaveGameManager>();
            manager.PersistantObjects = persistent ?? new PersitantGameObject[0];
            return manager;
        }
    }
}
