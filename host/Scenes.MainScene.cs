// What "mainScene" holds, the scene that GameLoader loads first when a game starts or continues (the chapter's scenes
// come on top of it): the options, the save game with the persistent objects it can bring back, the player, the /Director (the
// Manuscriptor with the game's chapters, its scene loader and the inventory) and the in-game /UI with its windows,
// texts, fades and icons.
using System;
using Director.Inventory;
using Director.Journal;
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
        /// game's first chapter stands in) and the prefabs of the objects the save game can bring back; returns the player.
        /// </summary>
        public static GameObject MainScene(ManuscriptData[] chapters, params PersitantGameObject[] persistent)
        {
            Options();
            SaveGame(persistent);
            InGameUI();
            var player = Player(saveGuid: "Player");
            Director(player.GetComponentInChildren<Camera>().transform, chapters).AddComponent<Inventory>();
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

        // The in-game UI: the window handler on /UI with its windows (closed), and on its canvas the texts, the fades,
        // the loading and save icons.
        static void InGameUI()
        {
            var ui = Make("UI");
            var handler = ui.AddComponent<GUIWindowHandler>();
            var canvas = Make("Canvas", ui.transform, typeof(Canvas), typeof(GraphicRaycaster)).transform;
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            handler.Canvas = canvas.GetComponent<Canvas>();
            GameObject Closed(string name, params Type[] components)
            {
                var window = Make(name, canvas, components);
                window.SetActive(false);
                return window;
            }
            handler.InGameMenu = Closed("InGameMenu", typeof(InGameMenu)).transform;
            handler.InventoryWindow = Closed("InventoryWindow").transform;
            var notebook = Closed("Notebook");
            handler.NoteScreen = Make("Notes", notebook.transform).AddComponent<NotesScreen>();
            handler.HintScreen = Make("Hints", notebook.transform).AddComponent<HintScreen>();
            handler.ObjectivesScreen = Make("Objectives", notebook.transform).AddComponent<ObjectivesScreen>();
            handler.ReadNoteScreen = Closed("ReadNote", typeof(ReadNoteScreen)).GetComponent<ReadNoteScreen>();
            var typey = Closed("TypeyConversation", typeof(TypeyConversationScreen)).GetComponent<TypeyConversationScreen>();
            typey.Text = Make("Text", typey.transform, typeof(Text)).GetComponent<Text>();
            typey.ExitButton = Make("Exit", typey.transform, typeof(Image), typeof(Button));
            handler.TypeyConversationScreen = typey;
            handler.DialogOptionsWindow = Closed("DialogOptions").transform;
            handler.EnterLockCodeWindow = Closed("EnterLockCode").transform;
            handler.EnterLockCodeGardenWindow = Closed("EnterLockCodeGarden").transform;
            var credits = Closed("Credits", typeof(CreditsScreen)).GetComponent<CreditsScreen>();
            credits.ScrollingText = (RectTransform)Make("ScrollingText", credits.transform, typeof(Text)).transform;
            credits.CloseOnQuit = true;
            handler.CreditsWindow = credits.transform;

            var help = Make("HelpText", canvas).AddComponent<HelpTextScreen>();
            help.TextParent = Make("Lines", help.transform);
            Make("ScreenText", canvas, typeof(Text), typeof(ScreenText));
            Make("SubTitles", canvas, typeof(Text), typeof(SubTitles));
            Make("PuzzleBoxSubtitles", canvas, typeof(Text), typeof(PuzzleBoxSubtitles));
            Make("RetrospectSubtitles", canvas, typeof(Text), typeof(RetrospectSubtitles));
            Make("ScreenFade", canvas, typeof(Image), typeof(FadeControl));
            Make("BlackScreen", canvas, typeof(Image), typeof(BlackScreenFader));
            var saveIcon = Make("SaveIcon", canvas).AddComponent<Animation>();
            saveIcon.playAutomatically = false;
            saveIcon.clip = new AnimationClip { name = "SaveIconSpin", length = 2f };
            saveIcon.gameObject.AddComponent<SaveIconImage>();
            Make("LoadingIcon", canvas, typeof(Image), typeof(Animator), typeof(LoadingIcon));
        }
    }
}
