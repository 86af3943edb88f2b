/*
 * Builds the root cellar's interactables one at a time with the PuzzleTest helpers and plays each
 * through aiming and Interact. The items in hand are swapped with Give, and the tests check the
 * inventory, story flags, posted sounds and rotations after timed runs. Two tests rebuild an
 * object with Reload to show that its saved state survives: a half-made brew in the mortar, and
 * the lock's used investigate event. JarKey is handed to the base constructor so it is registered
 * among the item assets before any test runs.
 */
using System.Collections.Generic;
using Director.Inventory;
using Director.Manuscript.Actions;
using Game.RootCellar;
using Game.Tests.Characters;
using MireVia;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // The root cellar's box with three keyholes, the mortar, the key jar and lock, the trapdoor, the loose
    // floor tile and the crate to search.
    public class RootCellarTests : PuzzleTest
    {
        /// <summary>
        /// A static item, so the one registered by the constructor is the same object the jar's key
        /// name is asserted to produce.
        /// </summary>
        static readonly ItemData JarKey = Item("JarKey");
        static readonly Vector3 Front = new Vector3(0f, 1.3f, 1f);

        public RootCellarTests() : base(JarKey) { }

        /// <summary>
        /// The hand is cleared before Hold, so the new item replaces the old one while earlier
        /// items stay in the inventory.
        /// </summary>
        static void Give(ItemData item)
        {
            Cam.Crosshair.PickedUpItem = null;
            Hold(item);
        }

        [Fact]
        public void TheBoxOpensWhenEachHoleTurnsItsOwnKeyAndAWrongKeyIsTakenBackByHand()
        {
            // All three keys share one tag, yet each hole accepts only its own key for opening.
            var keys = new[] { Item("Key1", "RootCellarKey"), Item("Key2", "RootCellarKey"), Item("Key3", "RootCellarKey") };
            var holes = new LockBoxKeyHole[3];
            for (int i = 0; i < 3; i++)
            {
                var key = keys[i];
                // With i = 0, 1, 2 the holes sit at -0.3, 0 and 0.3 to the right of Front.
                holes[i] = Make<LockBoxKeyHole>(Front + Vector3.right * (0.3f * i - 0.3f), h =>
                {
                    h.Key = key;
                    h.ShowKey = Child(h, "Key", default, typeof(MeshFilter), typeof(MeshRenderer));
                    h.ShowKey.SetActive(false);
                }, 0.1f);
            }
            // Size 0 gives the lid no collider, so it cannot be used directly.
            var lid = Make<LockBoxLid>(Front + Vector3.up * 0.3f, l => { l.Lock1 = holes[0]; l.Lock2 = holes[1]; l.Lock3 = holes[2]; }, 0);

            // A stone is not a key, so the hole shows nothing.
            Give(Item("Stone"));
            Use(holes[0]);
            Assert.False(holes[0].ShowKey.activeSelf);
            // A wrong key is still put in and shown. It leaves the inventory and stays turned to
            // identity, and using the hole with an empty hand takes it back.
            Give(keys[1]);
            Use(holes[0]);
            Engine.Run(1.5f);
            Near(Quaternion.identity, holes[0].ShowKey.transform.localRotation);
            Assert.DoesNotContain(keys[1], Inventory.PickedUpItems);
            Cam.Crosshair.PickedUpItem = null;
            Use(holes[0]);
            Assert.Contains(keys[1], Inventory.PickedUpItems);
            Assert.False(holes[0].ShowKey.activeSelf);

            // With every key in its own hole, hole 2's key turns to 90° about z within a second,
            // and the lid swings to -130° about x in the next second.
            for (int i = 0; i < 3; i++)
            {
                Give(keys[i]);
                Use(holes[i]);
            }
            Engine.Run(1f);
            Near(Quaternion.Euler(0f, 0f, 90f), holes[2].ShowKey.transform.localRotation);
            Engine.Run(1f);
            Near(Quaternion.Euler(-130f, 0f, 0f), lid.transform.localRotation);
            // Once the box is open, using a hole leaves its key in place.
            Use(holes[1]);
            Assert.True(holes[1].ShowKey.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        ItemData _lavender = Item("Lavender"), _nettle = Item("Nettle"), _red = Item("RedBottle"), _pestle = Item("Pestle"), _cup = Item("Cup");

        Mortar Bowl() => Make<Mortar>(Front, m =>
        {
            m.LavenderItem = _lavender; m.NettleItem = _nettle; m.RedBottleItem = _red; m.PestleItem = _pestle; m.CupItem = _cup;
            m.MushroomItem = Item("Mushroom"); m.BlueBottleItem = Item("BlueBottle"); m.BlackBottleItem = Item("BlackBottle");
            // The poison recipe is nettle, nettle and red bottle. The next test puts them in
            // another order.
            m.PoisonRecipe = new List<Mortar.MortarIngredients> { Mortar.MortarIngredients.Nettle, Mortar.MortarIngredients.Nettle, Mortar.MortarIngredients.RedBottle };
            m.OnRightDrinkEvent = "Poisoned"; m.OnWrongDrinkEvent = "Yuck"; m.NeedCupEvent = "NeedCup";
            m.IngredientsModel = Child(m, "Herbs"); m.BrewModel = Child(m, "Brew");
            m.BrewParticle = Child(m, "Steam"); m.RightBrewParticle = Child(m, "Glow");
            // The nettle bush gets its own collider, 3 units to the right, and the final assertion
            // checks it is switched off.
            m.LavendelParent = Child(m, "LavenderBush"); m.NettleParent = Child(m, "NettleBush", Vector3.right * 3f, typeof(BoxCollider));
        }, guid: "mortar");

        void Put(Mortar mortar, params ItemData[] items)
        {
            foreach (var item in items)
            {
                Give(item);
                Use(mortar);
            }
        }

        [Fact]
        public void TheMortarBrewsWhatGoesInAndOnlyTheRecipeInAnyOrderIsThePoisonToDrink()
        {
            Events("Poisoned", "Yuck", "NeedCup");
            var mortar = Bowl();
            // A brew without the recipe shows its brew model but not the glow for the right brew.
            Put(mortar, _red, _nettle, _lavender, _pestle);
            Assert.True(mortar.BrewModel.activeSelf && !mortar.RightBrewParticle.activeSelf);
            // Using the mortar with an empty hand after brewing asks for a cup.
            Cam.Crosshair.PickedUpItem = null;
            Use(mortar);
            Engine.Frame();
            Assert.True(Ran("NeedCup"));
            // A nettle offered to a finished brew is refused and stays in the inventory.
            Put(mortar, _nettle);
            Assert.Contains(_nettle, Inventory.PickedUpItems);
            // Drinking the wrong brew runs Yuck, not Poisoned, and hides the brew model.
            Put(mortar, _cup);
            Engine.Frame();
            Assert.True(Ran("Yuck") && !Ran("Poisoned"));
            Assert.False(mortar.BrewModel.activeSelf);

            // The ingredients go in as nettle, red, nettle, then the mortar is rebuilt from its
            // save before the pestle. The right glow shows that the ingredients survived and that
            // their order does not matter.
            Put(mortar, _nettle, _red, _nettle);
            mortar = Reload(mortar, Bowl);
            Put(mortar, _pestle);
            Assert.True(mortar.RightBrewParticle.activeSelf);
            // An extra item is added only for the final assertion, which expects the inventory to
            // be empty after the drink.
            Inventory.PickedUpItems.Add(_lavender);
            Put(mortar, _cup);
            Engine.Frame();
            Assert.True(Ran("Poisoned"));
            Assert.Empty(Inventory.PickedUpItems);
            // After the right drink, the mortar's collider and the nettle bush's collider are both
            // off.
            Assert.False(mortar.GetComponent<Collider>().enabled || mortar.NettleParent.GetComponent<Collider>().enabled);
        }

        [Fact]
        public void TheJarGivesItsKeyTheLockTakesItAndUnlocksItsDoorAndTheTrapdoorSwingsOpen()
        {
            Events("Unlocked", "LockLooked");
            // The jar is destroyed on use and leaves exactly the registered JarKey in the
            // inventory.
            var jar = Make<KeyJar>(Front, j => j.KeyName = "JarKey");
            Use(jar);
            Engine.Frame();
            Assert.False(jar);
            Assert.Equal(new[] { JarKey }, Inventory.PickedUpItems);

            var door = Make<Door>(new Vector3(3f, 1f, 0f), d => d.Locked = true);
            // A local builder, so Reload can make the lock again with the same fields and the same
            // "lock" guid.
            KeyLock Lock() => Make<KeyLock>(Front, l => { l.CorrectKey = JarKey; l.DoorToUnlock = door; l.OnCorrectKeyEvent = "Unlocked"; l.InvestigateEvent = "LockLooked"; }, guid: "lock");
            var keyLock = Lock();
            Use(keyLock);
            Engine.Frame();
            Assert.True(Ran("LockLooked"));
            // Any other item leaves the door locked.
            Give(Item("Spoon"));
            Use(keyLock);
            Assert.True(door.Locked);
            Give(JarKey);
            Use(keyLock);
            Engine.Frame();
            Assert.True(Ran("Unlocked"));
            Assert.False(door.Locked);
            // The flag is cleared after the rebuild. A still-false flag after another use shows
            // the saved lock does not run its investigate event again.
            keyLock = Reload(keyLock, Lock);
            global::Director.Manuscriptor.SetFlag("LockLooked", false);
            Use(keyLock);
            Engine.Frame();
            Assert.False(Ran("LockLooked"));

            var trapKey = Item("TrapKey");
            TrapdoorKeyHole hole = null;
            // MeshRenderer is only the component that Make needs. Size 0 leaves the trapdoor
            // without a collider, so the key hole child on layer 8 is what gets hit.
            var trapdoor = Make<MeshRenderer>(new Vector3(0.6f, 1f, 1f), t =>
            {
                hole = Child(t, "KeyHole", new Vector3(0f, 0.3f, -0.2f), typeof(BoxCollider), typeof(TrapdoorKeyHole)).GetComponent<TrapdoorKeyHole>();
                hole.gameObject.layer = 8;
                hole.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
                hole.Key = trapKey;
                Child(hole, "Key").SetActive(false);
            }, 0).transform;
            Give(trapKey);
            PlayerRig.AimAndInteract(hole.transform.position);
            Engine.Run(2f);
            // Two seconds after the key goes in, the key has turned 90° about y and the trapdoor
            // has swung to -100° about z.
            Near(Quaternion.Euler(0f, 90f, 0f), hole.transform.GetChild(0).localRotation);
            Near(Quaternion.Euler(0f, 0f, -100f), trapdoor.localRotation);
        }

        [Fact]
        public void TheLooseTileWakesOnAStoryMessageAndOpensWithItsTool()
        {
            Events("Tile", "TileOpen");
            var crowbar = Item("Crowbar");
            var tile = Make<LooseFloorTile>(new Vector3(0f, 0.3f, 0.8f), t =>
            {
                t.ItemToUse = crowbar; t.InvestigateEvent = "Tile"; t.OpenEvent = "TileOpen"; t.OpenSound = Sfx("Sfx/Tile");
                t.AnimationToRun = t.gameObject.AddComponent<Animation>();
                t.AnimationToRun.clip = new AnimationClip { length = 1f, legacy = true };
            });
            // Before the ActivateTile message, using the tile runs no event.
            Use(tile);
            Engine.Frame();
            Assert.False(Ran("Tile"));

            Say("/LooseFloorTile", "ActivateTile");
            Use(tile);
            Engine.Frame();
            Assert.True(Ran("Tile"));
            Give(crowbar);
            Use(tile);
            Engine.Frame();
            // With the crowbar in hand, the tile runs its open event, plays its animation and
            // posts its sound once.
            Assert.True(Ran("TileOpen") && tile.AnimationToRun.isPlaying);
            Assert.Equal(1, Posted("Sfx/Tile"));
        }

        [Fact]
        public void TheCrateGivesItsItemOnTheFirstSearchOnly()
        {
            Events("Found", "Empty");
            var rag = Item("Rag");
            // The first search gives the rag and runs Found. The second runs Empty and gives no
            // second rag.
            var crate = Make<SearchableCrate>(Front, c => { c.IsInteractable = true; c.OnUseEvent = "Found"; c.OnSearchAgainEvent = "Empty"; c.FindItem = rag; });
            Use(crate);
            Use(crate);
            Engine.Frame();
            Assert.True(Ran("Found") && Ran("Empty"));
            Assert.Equal(new[] { rag }, Inventory.PickedUpItems);
        }
    }
}
