/*
 * Checks the player's interact ray and crosshair by building targets in front of the player rig,
 * putting an item in hand and aiming through PlayerRig. KeyHole builds a Trapdoor with a 0.2 m
 * KeyHole box and an inactive KeyInLock child. HoldInHand records the held item in three places at
 * once: the Director's Inventory list, the crosshair's PickedUpItem and Cam.HasItem. Each test
 * then reads back those places, the lock child's active flag and the crosshair's Image (sprite,
 * colour and scale) to see what Interact did.
 */
using System.Linq;
using Characters.Player;
using Director.Inventory;
using Game.RootCellar;
using Game.TheFire;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Characters
{
    // Aiming at things and pressing Interact (the 1.8 m ray through the crosshair), and the crosshair itself.
    public class InteractTests : PlayerTest
    {
        PlayerCrosshair Crosshair => Player.GetComponent<PlayerCrosshair>();
        /// <summary>
        /// The crosshair's Image, whose overrideSprite, colour and transform scale the tests read.
        /// </summary>
        Image Icon => Crosshair.AimIcon.GetComponent<Image>();

        static ItemData Item(string name)
        {
            var item = ScriptableObject.CreateInstance<ItemData>();
            item.name = name;
            // Each item gets an 8 by 8 sprite so that holding it gives the crosshair an icon to
            // show; the last test expects this exact sprite on the Image.
            item.InventorySprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            return item;
        }

        // The root cellar's trapdoor lock: opens (shows its key) when the matching key is used on it.
        static GameObject KeyHole(ItemData key, Vector3 at, int layer = 8)
        {
            GameObject hole = null;
            // hole is set only inside the callback, so the value returned depends on Engine.Build
            // running it before it returns.
            Engine.Build(() =>
            {
                var door = Host.Scenes.Make("Trapdoor");
                door.transform.position = at;
                hole = Host.Scenes.Make("KeyHole", door.transform, typeof(BoxCollider));
                // Layer 8 is the default for a reachable lock; the theory below passes 0 to put
                // one off the interact layers.
                hole.layer = layer;
                hole.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                hole.AddComponent<TrapdoorKeyHole>().Key = key;
                // KeyInLock is the key hole's only child, which is why the tests find it as
                // GetChild(0).
                Host.Scenes.Make("KeyInLock", hole.transform).SetActive(false);
            });
            return hole;
        }

        Inventory HoldInHand(ItemData item)
        {
            var inventory = GameObject.Find("/Director").GetComponent<Inventory>();
            inventory.PickedUpItems.Add(item);
            Crosshair.PickedUpItem = item;
            Cam.HasItem = true;
            return inventory;
        }

        [Fact]
        public void UsingTheKeyOnItsLockOpensItAndTakesTheKey()
        {
            var key = Item("TrapdoorKey");
            var hole = KeyHole(key, new Vector3(0.5f, 1f, 1f));
            var inventory = HoldInHand(key);

            PlayerRig.AimAndInteract(hole.transform.position);

            Assert.True(hole.transform.GetChild(0).gameObject.activeSelf);
            Assert.Empty(inventory.PickedUpItems);
            Assert.Null(Crosshair.PickedUpItem);
            Assert.False(Cam.HasItem);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AWrongItemIsKeptAndTheCrosshairFlashesRed()
        {
            var hole = KeyHole(Item("TrapdoorKey"), new Vector3(0f, 1.2f, 1f));
            var shell = Item("Shell");
            var inventory = HoldInHand(shell);

            PlayerRig.AimAndInteract(hole.transform.position);
            // A short run lets the refusal reach the crosshair before its colour is read; red
            // above green by more than 0.1 counts as a red flash.
            Run(0.1f);

            Assert.False(hole.transform.GetChild(0).gameObject.activeSelf);
            Assert.Same(shell, Crosshair.PickedUpItem);
            Assert.Contains(shell, inventory.PickedUpItems);
            Assert.True(Icon.color.r > Icon.color.g + 0.1f);
        }

        [Theory]
        [InlineData(2.5f, 8)] // beyond the 1.8 m reach
        [InlineData(1f, 0)]   // not on an interact layer
        public void NothingOutOfReachOrOffTheInteractLayersIsUsed(float distance, int layer)
        {
            var key = Item("TrapdoorKey");
            // At a height of 1.75 m the lock sits 2.5 m away (past reach) or 1 m away (within
            // reach but on layer 0), so each row breaks one rule.
            var hole = KeyHole(key, new Vector3(0f, 1.75f, distance), layer);
            var inventory = HoldInHand(key);

            PlayerRig.AimAndInteract(hole.transform.position);

            Assert.False(hole.transform.GetChild(0).gameObject.activeSelf);
            Assert.Contains(key, inventory.PickedUpItems);
        }

        [Fact]
        public void AClickableObjectWithoutInteractableIsSentMouseClicked()
        {
            var fire = Build("MysticFire", new Vector3(0f, 0.5f, 1.2f), Vector3.one, false, 8, typeof(Animation));
            fire.GetComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "DyingFire");
            fire.AddComponent<MysticFire>().SpawnParticlePrefab = Build("Sparks", Vector3.zero);
            Run(1f); // a stoke within the first 0.8 s counts as a repeat

            PlayerRig.AimAndInteract(fire.transform.position);

            // Exactly one Sparks clone shows that the MysticFire spawned its SpawnParticlePrefab
            // once for this click.
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Sparks(Clone)");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheCrosshairShowsWhatTheAimedObjectOffers()
        {
            var hole = KeyHole(Item("TrapdoorKey"), new Vector3(0f, 1.2f, 1f));
            // With nothing aimed at for 2 s, the icon is expected to be visible, fully opaque and
            // showing the plain aim sprite.
            Run(2f);
            Assert.True(Crosshair.AimIcon.activeSelf);
            Assert.Equal(1f, Icon.color.a);
            Assert.Same(Crosshair.AimTexture, Icon.overrideSprite);

            PlayerRig.AimAt(hole.transform.position);
            Engine.Frame();
            Assert.Same(Crosshair.InteractHandTexture, Icon.overrideSprite);
            Assert.Equal(Vector3.one * Crosshair.InteractSizeMultiplier, Icon.transform.localScale);

            var ladder = Build("Ladder", new Vector3(1f, 1.2f, 0f), Vector3.one * 0.3f, true, 8, typeof(Game.Well.Ladder));
            PlayerRig.AimAt(ladder.transform.position);
            Engine.Frame();
            Assert.Same(Crosshair.InteractFootstepsTexture, Icon.overrideSprite); // the ladder's own symbol

            // HideCrosshair is static, so it is set on the type rather than on this crosshair, and
            // it hides the icon on the next frame.
            PlayerCrosshair.HideCrosshair = true;
            Engine.Frame();
            Assert.False(Crosshair.AimIcon.activeSelf);
        }

        [Fact]
        public void TheCrosshairHidesWhileAWindowIsOpenAndAHeldItemFollowsTheMouse()
        {
            var inventoryWindow = GameObject.Find("/UI").GetComponent<UI.GUIWindowHandler>().InventoryWindow;
            inventoryWindow.gameObject.SetActive(true);
            Engine.Frame();
            Assert.False(Crosshair.AimIcon.activeSelf);
            // The window is closed again, since the held-item checks below need the icon shown.
            inventoryWindow.gameObject.SetActive(false);

            var shell = Item("Shell");
            HoldInHand(shell);
            Engine.Frame();
            Assert.True(Crosshair.AimIcon.activeSelf);
            Assert.Same(shell.InventorySprite, Icon.overrideSprite);
            Assert.Equal(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), Crosshair.AimIcon.transform.position); // the locked mouse
            Assert.False(Cursor.visible);

            PlayerRig.Press("Back"); // puts the item back
            Engine.Frame();
            Assert.Null(Crosshair.PickedUpItem);
            Assert.False(Cam.HasItem);
            Assert.True(Cursor.visible);
        }
    }
}
