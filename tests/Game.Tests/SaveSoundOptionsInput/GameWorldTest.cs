// The base of the save, sound, options and input tests: the game scene's objects as the host builds them (the save
// game manager, the Director's manuscript runner with a chapter and its scene loader), the save icon, the sound
// engine, a garden scene with saveable props, and a main-menu button that starts or continues the game.
using Director;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Game.Options;
using SaveGame;
using SaveGame.HelperComponents;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.Scenes;

namespace Game.Tests.SaveSoundOptionsInput
{
    public abstract class GameWorldTest : EngineTest
    {
        protected readonly ManuscriptData Chapter = ScriptableObject.CreateInstance<ManuscriptData>();
        protected readonly AudioMixer Mixer = new AudioMixer();

        protected GameWorldTest()
        {
            Chapter.name = "Chapter1";
            Node<StartManuscriptNode>();
        }

        protected T Node<T>(ManuscriptNode after = null) where T : ManuscriptNode
        {
            var node = ScriptableObject.CreateInstance<T>();
            Chapter.Nodes.Add(node);
            if (after != null)
            {
                var link = ScriptableObject.CreateInstance<ManuscriptNodeConnection>();
                link.Input = after;
                link.Output = node;
                Chapter.NodeConnections.Add(link);
            }
            return node;
        }

        protected ManuscriptNode StartNode => Chapter.Nodes[0];

        protected OnSceneSelectNode OnEvent(string name)
        {
            var node = Node<OnSceneSelectNode>();
            node.EventName = name;
            return node;
        }

        protected static GameObject Saveable(string guid, string name, Transform parent = null, params System.Type[] components)
        {
            var g = Make(name, parent, typeof(Saveable));
            g.GetComponent<Saveable>().Guid = guid;
            foreach (var c in components) g.AddComponent(c);
            return g;
        }

        protected void RegisterScenes()
        {
            Engine.RegisterScene("mainScene", MainScene);
            Engine.RegisterScene("garden", Garden);
            Engine.RegisterScene("soundEngines", SoundEngines);
        }

        /// <summary>The game scene as the host builds it, without the player and the UI: the save game manager (with the
        /// persistent prefabs it can bring back), the /Director with the chapter, and the save icon.</summary>
        protected virtual void MainScene()
        {
            var prefabs = Make("Prefabs");
            prefabs.SetActive(false);
            var lantern = Make("Lantern", prefabs.transform, typeof(PersitantGameObject)).GetComponent<PersitantGameObject>();
            lantern._prefabId = "Lantern";
            Host.Scenes.SaveGame(lantern);
            Host.Scenes.Director(Make("PlayerCamera").transform, new[] { Chapter });

            var icon = Make("SaveIcon").AddComponent<Animation>();
            icon.playAutomatically = false;
            icon.clip = new AnimationClip { name = "Spin", length = 100 };
            icon.gameObject.AddComponent<SaveIconImage>();
        }

        /// <summary>A level scene: a crate that keeps its place, and a lantern that becomes persistent when it first shows up.</summary>
        protected virtual void Garden()
        {
            Saveable("crate", "Crate", null, typeof(SaveableLocalTransform)).transform.position = new Vector3(1, 0, 1);
            var lantern = Saveable("lantern", "Lantern", null, typeof(PersitantGameObject));
            lantern.GetComponent<PersitantGameObject>()._prefabId = "Lantern";
            lantern.transform.position = new Vector3(5, 0, 5);

            var door = Saveable("door", "Door", null, typeof(Animation), typeof(SaveableAnimation));
            door.GetComponent<Saveable>().RegisterOn = SaveGame.Saveable.RegisterEvent.Start;
            var open = new AnimationClip { name = "Open", length = 10 };
            door.GetComponent<Animation>().playAutomatically = false;
            door.GetComponent<Animation>().clip = open;
            door.GetComponent<SaveableAnimation>().Animations = new[] { open };

            var gate = Saveable("gate", "Gate", null, typeof(Animator), typeof(SaveableAnimatorLayer));
            gate.GetComponent<Saveable>().RegisterOn = SaveGame.Saveable.RegisterEvent.Start;
            gate.GetComponent<Animator>().SetStateLength("Closing", 4);

            var fire = Saveable("fire", "Fire", null, typeof(ParticleSystem), typeof(SaveableParticleSystem));
            var sparks = Make("Sparks", fire.transform).AddComponent<ParticleSystem>();
            fire.GetComponent<SaveableParticleSystem>().ChildParticleSystems = new[] { sparks };
            foreach (var system in fire.GetComponentsInChildren<ParticleSystem>())
            {
                var main = system.main;
                main.playOnAwake = false;
            }
        }

        /// <summary>The sound engine and the options that set its mixer, sharing one mixer asset.</summary>
        protected void SoundEngines()
        {
            Make("AudioManager").AddComponent<AudioManager>().MasterMixer = Mixer;
            Make("MusicManager", null, typeof(Assets.Scripts.Sound.MusicManager));
            Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = Mixer;
        }

        /// <summary>A main-menu chapter button as the menu scene holds it: clicking it starts loading the game.</summary>
        protected Button MenuButton(MainMenuOpenChapter.SceneToLoad load, ManuscriptData chapter = null, GameLoader.Chapter saved = GameLoader.Chapter.None)
        {
            Button button = null;
            Engine.Build(() =>
            {
                var menu = Make("MainMenu");
                var open = Make("Chapter", menu.transform, typeof(Button)).AddComponent<MainMenuOpenChapter>();
                open.MainMenu = menu;
                open.LoadScene = load;
                open.Chapter = chapter;
                open.LoadChapter = saved;
                button = open.GetComponent<Button>();
                button.onClick.AddListener(open.OnChapterClicked);
            });
            return button;
        }

        protected void NewGame()
        {
            RegisterScenes();
            MenuButton(MainMenuOpenChapter.SceneToLoad.Garden, Chapter).onClick.Invoke();
            Run(1f);
        }

        protected void Continue(GameLoader.Chapter saved = GameLoader.Chapter.None)
        {
            RegisterScenes();
            MenuButton(MainMenuOpenChapter.SceneToLoad.LoadFromDisk, null, saved).onClick.Invoke();
            Run(1f);
        }

        /// <summary>The player as the trigger volumes see it: a tagged capsule with a kinematic body.</summary>
        protected static Transform Player()
        {
            var player = Make("Player", null, typeof(CapsuleCollider));
            player.tag = "Player";
            var body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            return player.transform;
        }

        /// <summary>A trigger volume of the given size at the given place, with the components named.</summary>
        protected static GameObject Volume(string name, Vector3 position, float size, params System.Type[] components)
        {
            var g = Make(name, null, components);
            var box = g.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * size;
            g.transform.position = position;
            return g;
        }

        protected static Fabric.PlayingEvent Playing(string eventName, GameObject on = null) =>
            System.Linq.Enumerable.SingleOrDefault(Fabric.EventManager.Instance.Playing,
                p => p.Name == eventName && (on == null || ReferenceEquals(p.GameObject, on)));

        protected float MixerLinear(string parameter)
        {
            Mixer.GetFloat(parameter, out var db);
            return OptionsManager.ConvertDecibelToLinear(db);
        }

        protected static Transform Find(string path) => GameObject.Find(path)?.transform;

        protected string SaveFile => System.IO.Path.Combine(DataPath, "save.json");
    }
}
