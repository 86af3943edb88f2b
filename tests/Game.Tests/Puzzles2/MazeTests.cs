/*
 * Tests for the maze seal puzzle. Seal builds four turnable totems, each with a top that takes a
 * pebble, under one seal object. Insert puts a pebble in a top and Turn clicks a side of a totem.
 * The tests then check the seal, its save state, the story messages and the exit trigger through
 * story flags (Events/Ran) and object state. The last test builds two lore totems that share one
 * checker and its list of notes.
 */
using System.Collections.Generic;
using Director.Inventory;
using Director.Journal;
using Game.Maze;
using Game.Tests.Characters;
using UI;
using UnityEngine;
using Xunit;
using Pebble = Game.Maze.MazeTotem.MazeTotemPebble;

namespace Game.Tests.Puzzles2
{
    // Four totems turned to their directions with their pebbles break the maze seal; the exit waits for the
    // player and the trail; the lore totems hand out their notes.
    public class MazeTests : PuzzleTest
    {
        /// <summary>
        /// The inventory items handed to every totem; index i here matches the i passed to Insert,
        /// and the tests treat pebble i as the one totem i needs.
        /// </summary>
        readonly ItemData[] _pebbles = { Item("PebbleMiddle"), Item("PebbleWater"), Item("PebbleMountain"), Item("PebbleVines") };
        readonly MazeTotem[] _totems = new MazeTotem[4];
        readonly MazeTotemTop[] _tops = new MazeTotemTop[4];
        MazeSeal _seal;

        /// <summary>
        /// The x positions of the four totems, 0.6 apart. Each top uses the same x, 0.3 above its
        /// body (1.4 against 1.1), so a look at the top does not hit the body.
        /// </summary>
        static readonly float[] Xs = { -0.9f, -0.3f, 0.3f, 0.9f };

        static ParticleSystem Particles(Component parent, string name) => Child(parent, name).AddComponent<ParticleSystem>();

        // The seal with its four totems (each a turning body with a top that takes a pebble) as children.
        void Seal()
        {
            Engine.Build(() =>
            {
                var sealObject = Host.Scenes.Make("MazeSeal");
                var fields = new Transform[4];
                for (int i = 0; i < 4; i++)
                {
                    // Layer 8 is also the layer Make puts interactables on by default, so the
                    // player's interact ray can hit both the bodies and the tops.
                    var body = Host.Scenes.Make("Totem" + i, sealObject.transform, typeof(BoxCollider));
                    body.transform.position = new Vector3(Xs[i], 1.1f, 1f);
                    body.layer = 8;
                    body.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                    var t = _totems[i] = body.AddComponent<MazeTotem>();
                    // Every totem starts with north-west as its direction, so a single right turn
                    // (yaw 0 to 45) is enough unless a test changes LockDegrees.
                    t.LockDegrees = MazeTotem.MazeTotemLockDirection.NorthWest;
                    t.CorrectPebble = (Pebble)i;
                    t.EventOnUse = "TotemTurned";
                    // The trail animator plays a 2-second state; the tests check whether
                    // TrailParticleObject is active after the seal breaks and after a reload.
                    t.TrailParticleObject = Child(t, "Trail", default, typeof(Animator));
                    t.TrailParticleObject.GetComponent<Animator>().SetStateLength("Trail", 2f);
                    t.TrailParticleObject.GetComponent<Animator>().Play("Trail");
                    t.WispSpawnParticleObject = Child(t, "Wisp");
                    t.TrailWisp = Child(t, "TrailWisp");
                    t.ParticleMiddle = Particles(t, "SymbolMiddle"); t.ParticleWater = Particles(t, "SymbolWater");
                    t.ParticleMountain = Particles(t, "SymbolMountain"); t.ParticleVines = Particles(t, "SymbolVines");
                    t.ParticleExtra1 = Particles(t, "SymbolExtra1"); t.ParticleExtra2 = Particles(t, "SymbolExtra2");
                    t.BackgroundParticle = Particles(t, "Glow");
                    t.PebbleMiddle = Child(t, "Middle"); t.PebbleWater = Child(t, "Water"); t.PebbleMountain = Child(t, "Mountain");
                    t.PebbleVines = Child(t, "Vines"); t.PebbleExtra1 = Child(t, "Extra1"); t.PebbleExtra2 = Child(t, "Extra2");
                    t.PebbleItemMiddle = _pebbles[0]; t.PebbleItemWater = _pebbles[1]; t.PebbleItemMountain = _pebbles[2]; t.PebbleItemVines = _pebbles[3];
                    t.SymbolSound = Sfx("Sfx/Symbols");
                    // The Guids stay the same across builds ("totem0".."totem3" and "seal"), so a
                    // second Seal() call after a destroy gets back the saved state of each totem.
                    var saveable = body.AddComponent<SaveGame.Saveable>();
                    saveable.Guid = "totem" + i;
                    saveable.RegisterOn = SaveGame.Saveable.RegisterEvent.Start;
                    var top = Host.Scenes.Make("Top" + i, sealObject.transform, typeof(BoxCollider));
                    top.transform.position = new Vector3(Xs[i], 1.4f, 1f);
                    top.layer = 8;
                    top.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
                    _tops[i] = top.AddComponent<MazeTotemTop>();
                    _tops[i].MazeTotem = t;
                    fields[i] = Host.Scenes.Make("Field" + i, sealObject.transform, typeof(ParticleSystem)).transform;
                }
                _seal = sealObject.AddComponent<MazeSeal>();
                // The colour slots take the totems in order 0 to 3, so PurpleParticleFields is
                // totem 3's field, which the direction test watches.
                _seal.RedTotem = _totems[0].transform; _seal.GreenTotem = _totems[1].transform; _seal.BlueTotem = _totems[2].transform; _seal.PurpleTotem = _totems[3].transform;
                _seal.RedParticleFields = fields[0]; _seal.GreenParticleFields = fields[1]; _seal.BlueParticleFields = fields[2]; _seal.PurpleParticleFields = fields[3];
                _seal.TurningRedParticles = Child(_seal, "Red");
                _seal.SealBreakParticles = Child(_seal, "Break");
                _seal.MazeVines = Child(_seal, "Vines", default, typeof(SkinnedMeshRenderer)).AddComponent<MazeVines>();
                _seal.MazeVines.Renderer = _seal.MazeVines.GetComponent<SkinnedMeshRenderer>();
                _seal.MazeVines.Renderer.materials = new[] { new Material(Shader.Find("Standard")) };
                _seal.MazeVines.EmissiveMaterial = new Material(Shader.Find("Standard"));
                _seal.MazeVines.EmissiveMaterial.SetColor("_EmissiveColor", Color.green);
                _seal.EventOnOpen = "SealBroken";
                sealObject.AddComponent<SaveGame.Saveable>().Guid = "seal";
            });
            Engine.Frame();
        }

        /// <summary>
        /// totem picks the top; pebble indexes _pebbles, not the totem's CorrectPebble enum.
        /// </summary>
        void Insert(int totem, int pebble)
        {
            Cam.Crosshair.PickedUpItem = null;
            Hold(_pebbles[pebble]);
            Use(_tops[totem]);
        }

        // Clicks the right half of the totem (as the player sees it): a turn of 45 degrees (yaw +45, north-west); the left half turns back.
        void Turn(int totem, bool left = false)
        {
            // Cross(up, flat look) is a horizontal vector to the player's right. For a totem
            // straight ahead the aim lands 0.1 to the right of its centre (or to the left when
            // left is true). The 1.5-second run lets the turn finish before the caller asserts.
            var centre = _totems[totem].transform.position;
            var look = centre - PlayerRig.Eye.position;
            PlayerRig.AimAndInteract(centre + Vector3.Cross(Vector3.up, new Vector3(look.x, 0f, look.z)).normalized * (left ? -0.1f : 0.1f));
            Engine.Run(1.5f);
        }

        [Fact]
        public void FourTotemsTurnedWithTheirPebblesBreakTheSealAndAreThenStill()
        {
            Events("TotemTurned", "MagicIsReal", "Unlocked3Totems", "SealBroken");
            Seal();
            // Using the body before any pebble is in leaves the yaw at 0.
            Use(_totems[0]);
            Assert.Equal(0f, _totems[0].transform.localEulerAngles.y);
            Hold(Item("Key"));
            // A held item that is not a pebble is not taken by the top.
            Use(_tops[0]);
            Assert.Equal(Pebble.None, _totems[0].CurrentPebble);

            // The wrong pebble: totem 0 is unlocked later by pebble 0. It still turns and lights
            // its symbol, and the first turn raises TotemTurned and MagicIsReal, but the totem
            // stays locked.
            Insert(0, 1);
            Assert.True(_totems[0].PebbleWater.activeSelf);
            Turn(0);
            Assert.Equal(45f, _totems[0].transform.localEulerAngles.y, 1);
            Assert.True(Ran("TotemTurned") && Ran("MagicIsReal"));
            Assert.True(_totems[0].ParticleWater.gameObject.activeSelf && !_totems[0].Unlocked);

            // Using the top with an empty hand gives the pebble back to the inventory and hides it
            // on the totem.
            Cam.Crosshair.PickedUpItem = null;
            Use(_tops[0]);
            Assert.Contains(_pebbles[1], Inventory.PickedUpItems);
            Assert.False(_totems[0].PebbleWater.activeSelf);
            // Totem 0 already faces 45 from the turn above, so only its pebble is needed. Totems 1
            // and 2 get a pebble and a turn.
            for (int i = 0; i < 3; i++)
            {
                Insert(i, i);
                if (i > 0) Turn(i);
            }
            Assert.True(_totems[0].Unlocked);
            // Three unlocked totems raise Unlocked3Totems but not the seal break.
            Assert.True(Ran("Unlocked3Totems") && !Ran("SealBroken"));
            Insert(3, 3);
            Turn(3);
            Assert.True(Ran("SealBroken"));
            // After the break the totems and tops are disabled, and only the last totem's trail
            // stays on; the seal records it as LastTotemParticle.
            Assert.False(_totems[1].enabled || _tops[1].enabled);
            Assert.True(_totems[3].TrailParticleObject.activeSelf && !_totems[0].TrailParticleObject.activeSelf);
            Assert.Same(_totems[3].TrailParticleObject, _seal.LastTotemParticle);

            // A turn after the break leaves the yaw at 45.
            Turn(1);
            Assert.Equal(45f, _totems[1].transform.localEulerAngles.y, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ATotemFacingSouthCountsForTheSealOnlyWhenSouthIsItsDirection()
        {
            Events("SealBroken");
            Seal();
            // Totem 3 is set to south-west, which three right turns reach (0, 45, 90, 135). The
            // field plays there and stops after a fourth turn to 180, which is totem 2's
            // direction.
            _totems[2].LockDegrees = MazeTotem.MazeTotemLockDirection.South;
            _totems[3].LockDegrees = MazeTotem.MazeTotemLockDirection.SouthWest;
            var purpleField = _seal.PurpleParticleFields.GetComponent<ParticleSystem>();
            for (int i = 0; i < 4; i++) Insert(i, i);
            for (int n = 0; n < 3; n++) Turn(3);
            Assert.True(purpleField.isPlaying);
            Turn(3); // past its direction, into South
            Assert.False(purpleField.isPlaying);
            Turn(0);
            Turn(1);
            // Four right turns bring totem 2 from 0 to 180 (south), which unlocks it.
            for (int n = 0; n < 4; n++) Turn(2);
            Assert.True(_totems[2].Unlocked && !Ran("SealBroken"));
            // A left turn brings totem 3 back from 180 to 135, so all four match and the seal
            // breaks.
            Turn(3, left: true);
            Assert.True(Ran("SealBroken"));
        }

        [Fact]
        public void ABrokenSealComesBackFromASaveWithoutItsEventAndWithTheTotemsInPlace()
        {
            Events("SealBroken");
            Seal();
            for (int i = 0; i < 4; i++)
            {
                Insert(i, i);
                Turn(i);
            }
            Assert.True(Ran("SealBroken"));
            // The flag is cleared so that Ran below shows whether the rebuilt seal raises
            // SealBroken again.
            global::Director.Manuscriptor.SetFlag("SealBroken", false);
            // Destroying the seal object also destroys its children, the totems and tops, whose
            // Saveables hand their state to the save game before Seal() builds them again.
            Object.Destroy(_seal.gameObject);
            Engine.Frame();
            Seal();
            Assert.False(Ran("SealBroken"));
            Assert.False(_totems[2].enabled || _tops[2].enabled);
            Assert.True(_totems[2].PebbleMountain.activeSelf);
            Assert.Equal(45f, _totems[2].transform.localEulerAngles.y, 1);
            Assert.False(_totems[3].TrailParticleObject.activeSelf);
        }

        [Fact]
        public void TheStoryTurnsTheSealRedLightsTheVinesAndTheExitWaitsForThePlayerAndTheTrail()
        {
            Events("MazeOpen");
            Seal();
            for (int i = 0; i < 4; i++)
            {
                Insert(i, i);
                Turn(i);
            }
            // The exit trigger sits at x=10, size 2, on layer 0, so the interact ray is not aimed
            // at it; it is meant to be walked into.
            var exit = Make<MazeOpenTrigger>(new Vector3(10f, 1f, 0f), m => { m.MazeSeal = _seal; m.EventName = "MazeOpen"; m.GetComponent<BoxCollider>().isTrigger = true; }, 2f, 0);
            // These story messages run the seal's effects by name. The second of run time checks
            // that they turned the red and break particles on, hid the trail wisps and put the
            // emissive material on the vines.
            foreach (var method in new[] { "TurnParticlesRed", "StartParticlesOnColumns", "FadeInVinesEmissive" }) Say("/MazeSeal", method);
            Say("/MazeOpenTrigger", "StartTrigger");
            Engine.Run(1f);
            Assert.True(_seal.TurningRedParticles.activeSelf && _seal.SealBreakParticles.activeSelf);
            Assert.False(_totems[0].TrailWisp.activeSelf);
            Assert.Same(_seal.MazeVines.EmissiveMaterial, _seal.MazeVines.Renderer.materials[0]);
            // Two more seconds pass without the player in the trigger, so MazeOpen must not have
            // run yet.
            Engine.Run(2f);
            Assert.False(Ran("MazeOpen"));
            Walk(new Vector3(10f, 0f, 0f));
            Engine.Run(0.5f);
            // Walking into the volume raises MazeOpen and turns the exit object off.
            Assert.True(Ran("MazeOpen"));
            Assert.False(exit.gameObject.activeSelf);
        }

        [Fact]
        public void EachLoreTotemTakesTheNextNoteOnceAndShowsThatOneWhenReread()
        {
            var notes = new List<NoteData> { Note("Tale1"), Note("Tale2") };
            // Both lore totems share this checker and its list of two notes.
            var checker = Make<MazeLoreTotemChecker>(Vector3.zero, c => c.LoreTotems = notes, 0);
            var first = Make<MazeLoreTotem>(new Vector3(-0.3f, 1.2f, 1f), t => t.MazeLoreTotemChecker = checker);
            var second = Make<MazeLoreTotem>(new Vector3(0.3f, 1.2f, 1f), t => t.MazeLoreTotemChecker = checker);
            var ui = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            // First is used twice and second once. Before each use note 2 is still unfound; after
            // it the reader is open and note 1 is found. Closing the reader each pass lets the
            // next pass see it open again, and only the second totem's use finds note 2.
            foreach (var totem in new[] { first, first, second })
            {
                Assert.False(ui.NoteScreen.HasFoundNote(notes[1]));
                Use(totem);
                Assert.True(ui.ReadNoteScreen.gameObject.activeSelf && ui.NoteScreen.HasFoundNote(notes[0]));
                ui.ReadNoteScreen.gameObject.SetActive(false);
            }
            Assert.True(ui.NoteScreen.HasFoundNote(notes[1]));
        }
    }
}
