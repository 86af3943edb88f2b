// The base of the puzzle tests: the player in the scene around them (PlayerRig.World), the story's static state
// cleared, and helpers that act as the player does: Use aims at an object and presses Interact, Click moves the
// puzzle cursor onto a point of a close-up view and presses Interact, Hold puts an inventory item in the hand.
// Story(events) adds a /Director whose chapter sets a flag named after each event, so Ran(name) tells that the
// game ran it. Reload destroys a saved object (its Saveable hands the state to the save game) and builds it again.
using System;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Fabric;
using Game.Tests.Characters;
using SaveGame;
using UnityEngine;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

public abstract class PuzzleTest : EngineTest
{
    protected readonly GameObject Player;

    protected PuzzleTest()
    {
        Player = PlayerRig.World();
    }

    protected static PlayerCamera Cam => PlayerCamera.Instance;
    protected static State Mode => Cam.CurrentMovementState;
    protected static Inventory Bag => GameObject.Find("/Director").GetComponent<Inventory>();

    /// <summary>Adds the story: each named event sets the flag of its name.</summary>
    protected static ManuscriptData Story(params string[] events)
    {
        var chapter = Host.Scenes.Chapter("Chapter1", Host.Scenes.Node<StartManuscriptNode>());
        foreach (var e in events) Host.Scenes.Connect(chapter, On(e), Flag(e));
        Engine.Build(() => Host.Scenes.Director(PlayerRig.Eye, new[] { chapter }).name = "Story");
        Engine.Frame();
        return chapter;
    }

    protected static OnSceneSelectNode On(string e) => Host.Scenes.Node<OnSceneSelectNode>(n => n.EventName = e);
    protected static SetFlagsNode Flag(string flag) => Host.Scenes.Node<SetFlagsNode>(n => n.SetFlagNodes.Add(new SetFlagInfo { Flag = flag, Set = true }));

    protected static bool Ran(string eventName) => Manuscriptor.GetFlag(eventName);

    protected static int Posted(string name, EventAction action = EventAction.PlaySound) =>
        EventManager.Instance.Posted.Count(e => e.EventName == name && e.EventAction == action);

    protected static Sound.SoundEvent Sound(string name) => new Sound.SoundEvent { EventName = name };

    /// <summary>An object of the scene at <paramref name="at"/> (under <paramref name="parent"/> if given).</summary>
    protected static GameObject Make(string name, Vector3 at, Transform parent = null, params Type[] components)
    {
        var g = Host.Scenes.Make(name, parent, components);
        g.transform.position = at;
        return g;
    }

    /// <summary>Something the player can aim at: a box collider of <paramref name="size"/> on the interact layer.</summary>
    protected static GameObject Solid(string name, Vector3 at, float size = 0.1f, Transform parent = null)
    {
        var g = Make(name, at, parent, typeof(BoxCollider));
        g.layer = 8;
        g.GetComponent<BoxCollider>().size = Vector3.one * size;
        return g;
    }

    /// <summary>The player's view point in front of a puzzle: the camera 1.75 above it, looking along +z.</summary>
    protected static Transform View(Vector3 eye) => Make("View", eye - new Vector3(0f, 1.75f, 0f)).transform;

    protected static T Build<T>(Func<T> build)
    {
        T result = default;
        Engine.Build(() => result = build());
        Engine.Frame();
        return result;
    }

    protected static ItemData Item(string name)
    {
        var item = ScriptableObject.CreateInstance<ItemData>();
        item.name = name;
        item.InventorySprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
        return item;
    }

    /// <summary>Puts the item in the inventory and in the hand, as choosing it in the inventory does.</summary>
    protected static ItemData Hold(ItemData item)
    {
        if (!Bag.PickedUpItems.Contains(item)) Bag.PickedUpItems.Add(item);
        Cam.Crosshair.PickedUpItem = item;
        Cam.HasItem = true;
        return item;
    }

    /// <summary>Aims at the object and presses Interact (in the first-person view).</summary>
    protected static void Use(GameObject target) => PlayerRig.AimAndInteract(target.transform.position);

    /// <summary>Uses the object, then waits for the view to glide to the puzzle.</summary>
    protected static void Enter(GameObject puzzle)
    {
        Use(puzzle);
        Engine.Run(1.5f);
    }

    /// <summary>In a close-up view: moves the cursor onto the object (as the mouse does).</summary>
    protected static void Point(GameObject target)
    {
        var camera = PlayerRig.Eye.GetComponent<Camera>();
        Cam.Crosshair.AimIcon.transform.position = camera.WorldToScreenPoint(target.transform.position) - Cam.Crosshair.InteractRaycastOffset;
    }

    /// <summary>In a close-up view: moves the cursor onto the object, presses Interact, then waits.</summary>
    protected static void Click(GameObject target, float wait = 0.4f)
    {
        Point(target);
        PlayerRig.Interact();
        Engine.Run(wait);
    }

    /// <summary>Moves the player (as walking there would).</summary>
    protected void Walk(Vector3 to)
    {
        Player.transform.position = to;
        Engine.Run(0.1f);
    }

    /// <summary>Runs a SendMessage node of the story on the object at <paramref name="path"/>.</summary>
    protected static void Send(string path, string method) =>
        PlayerRig.RunNode(Host.Scenes.Node<SendMessageNode>(n => n.SendMessageNodes.Add(new SendMessageInfo { ObjectName = path, Method = method })));

    /// <summary>A legacy Animation on the object with the named clips (the first is its default clip).</summary>
    protected static Animation Clips(GameObject g, float length, bool auto, params string[] names)
    {
        var animation = g.GetComponent<Animation>() ?? g.AddComponent<Animation>();
        animation.playAutomatically = auto;
        foreach (var name in names)
        {
            var clip = new AnimationClip { name = name, length = length, legacy = true };
            animation.AddClip(clip, name);
            if (animation.clip == null) animation.clip = clip;
        }
        return animation;
    }

    protected static Animation Clip(string name, float length = 3f) => Clips(Make(name + "Animation", Vector3.zero), length, false, name);

    protected static Material Glow()
    {
        var material = new Material(Shader.Find("Standard"));
        material.SetColor("_EmissiveColor", Color.white);
        return material;
    }

    /// <summary>A renderer with <paramref name="count"/> glowing materials.</summary>
    protected static GameObject Model(string name, Vector3 at, Transform parent = null, int count = 1)
    {
        var g = Make(name, at, parent, typeof(MeshRenderer));
        g.GetComponent<MeshRenderer>().materials = Enumerable.Range(0, count).Select(_ => Glow()).ToArray();
        return g;
    }

    protected static Light Lamp(string name, Transform parent, float intensity = 1f)
    {
        var light = Make(name, parent.position, parent, typeof(Light)).GetComponent<Light>();
        light.intensity = intensity;
        return light;
    }

    /// <summary>Leaves a close-up view with Back and waits for the view to glide back.</summary>
    protected static void Leave()
    {
        PlayerRig.Press("Back");
        PlayerRig.Press("Back", false);
        Engine.Run(1.5f);
    }

    /// <summary>Tracks the object in the save game under <paramref name="guid"/>.</summary>
    protected static void Saved(GameObject g, string guid) => g.AddComponent<Saveable>().Guid = guid;

    /// <summary>Destroys the saved object (which saves it) and builds it again from the save.</summary>
    protected static T Reload<T>(GameObject old, Func<T> build)
    {
        UnityEngine.Object.Destroy(old);
        Engine.Frame();
        var result = Build(build);
        Engine.Run(0.1f);
        return result;
    }
}
