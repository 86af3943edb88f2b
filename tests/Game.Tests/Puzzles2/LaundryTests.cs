/*
 * Tests that assemble the laundry's coal furnace (dial, igniter wheel, coal piles, lights, sounds)
 * and the water pool switch it powers, then play them through player actions and story messages.
 * The fields hold the parts built by Furnace and Coal and are shared by the helpers; Reload
 * replaces them, and Pump reads _furnace, so Furnace must run before Pump. Each coal adds its
 * EffectValue of 100 to the furnace, 300 is the right heat and more than 350 overheats. Objects
 * are given guids so that destroying and rebuilding them restores their saved state.
 */
using System.Collections.Generic;
using Director.Manuscript.Actions;
using Game.Laundry;
using Game.Tests.Characters;
using Game.Well;
using SaveGame;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // The laundry's coal furnace (coal in, ignite, the right heat, overheat) and the water pools it powers.
    public class LaundryTests : PuzzleTest
    {
        /// <summary>
        /// Both where the coal first appears and the furnace's replenish heap, so thrown coal
        /// returns here.
        /// </summary>
        static readonly Vector3 CoalAt = new Vector3(0.5f, 1.2f, 0.6f);
        /// <summary>
        /// Set by Furnace and replaced on each Reload; tests must read these fields again after
        /// reloading.
        /// </summary>
        CoalFurnace _furnace;
        CoalFurnaceIgniter _igniter;
        CoalFurnaceDial _dial;
        Pickupable _coal;

        /// <summary>
        /// Creates a named child and adds the component to it.
        /// </summary>
        static T Part<T>(Component parent, string name, Vector3 local = default) where T : Component =>
            Child(parent, name, local).AddComponent<T>();

        static SoftPointLight Lamp(Component parent, string name, float intensity)
        {
            // SoftPointLight is given its own mesh filter and renderer, plus a mesh and a proxy
            // shader.
            var light = Child(parent, name, default, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<SoftPointLight>();
            light.PointLightMesh = new Mesh();
            light.ProxyShader = Shader.Find("Hidden/PointLightProxy");
            light.Intensity = intensity;
            return light;
        }

        // The furnace: its box (where held coal is taken in), the fire, lights and piles, its dial and igniter wheel.
        void Furnace(string guid = "furnace")
        {
            _furnace = Make<CoalFurnace>(new Vector3(0f, 1.6f, 0.6f), f =>
            {
                f.GetComponent<BoxCollider>().isTrigger = true;
                f.FurnaceDoor = Child(f, "Door");
                f.FurnaceOpen = Part<ToggableGameObject>(f, "DoorShut");
                f.FurnaceClose = Part<ToggableGameObject>(f, "DoorOpen");
                f.FlameParticle = Child(f, "Flame");
                f.DustParticles = Child(f, "Dust");
                f.ReplenishPositionParent = Child(f, "CoalHeap");
                f.ReplenishPositionParent.transform.position = CoalAt;
                f.InsideFurnacePosition = Child(f, "Grate", Vector3.forward * 0.3f).transform;
                f.BurningAudio = Child(f, "Roar");
                f.GlowingCoalMaterial = new Material(Shader.Find("Standard"));
                f.GlowingCoalMaterial.SetColor("_EmissiveColor", Color.red);
                f.CoalPiles = new List<GameObject> { Child(f, "Pile1"), Child(f, "Pile2"), Child(f, "Pile3") };
                f.SteamSprays = new List<ParticleSystem> { Part<ParticleSystem>(f, "Spray") };
                f.EmbersDoorOpen1 = Part<ParticleSystem>(f, "Embers1");
                f.EmbersDoorOpen2 = Part<ParticleSystem>(f, "Embers2");
                f.EmbersDoorClose = Part<ParticleSystem>(f, "Embers3");
                f.SmokeParticle = Part<ParticleSystem>(f, "Smoke");
                f.OverheatParticle = Part<ParticleSystem>(f, "Overheat");
                f.BurningLights = new List<SoftPointLight> { Lamp(f, "FireLight", 3f) };
                f.NotBurningLight = Lamp(f, "ColdLight", 1f);
                f.IgniteSound = Sfx("Sfx/Ignite");
                f.SteamCorrectIdleLoop = Sfx("Sfx/Steam");
                f.OverheatSound = Sfx("Sfx/Overheat");
                f.PumpNotWorkingEvent = "PumpDead";
                // Three coals of 100 reach the correct 300; a fourth gives 400, past the overheat
                // level of 350 and at MaxEffect.
                f.CorrectEffect = 300; f.OverheatEffect = 350; f.MaxEffect = 400;
                f.ParticleScaleSpeed = 10f;
                // The furnace and its dial refer to each other, so both links are set here.
                f.FurnaceDial = _dial = Part<CoalFurnaceDial>(f, "Dial");
                _dial.CoalFurnace = f;
                // The dial turns to -180 degrees at MaxEffect 400, so 300 gives 300/400 × -180 =
                // -135, as the first test checks.
                _dial.MaxAngles = new Vector3(0f, 0f, -180f);
                // The guid lets Reload restore this furnace.
                Saved(f, guid);
            }, 0.6f, 2);
            // The igniter wheel turns to 90 degrees when used and goes back to identity
            // afterwards, as the tests check.
            _igniter = Make<CoalFurnaceIgniter>(new Vector3(-0.5f, 1.1f, 0.8f), i => { i.CoalFurnace = _furnace; i.OnRotation = new Vector3(0f, 0f, 90f); }, 0.2f);
            Engine.Frame();
        }

        void Reload()
        {
            // Both are destroyed and a frame passes before the rebuild, so the new objects load
            // their save under the same guid without the old ones still present.
            Object.Destroy(_furnace.gameObject);
            Object.Destroy(_igniter.gameObject);
            Engine.Frame();
            // Also creates a new _dial, because the dial is built inside Furnace.
            Furnace();
        }

        static void Saved(Component c, string guid) => c.gameObject.AddComponent<Saveable>().Guid = guid;

        void ThrowCoalIn()
        {
            // Picks up the coal, then turns the view along +z across the furnace; the 1.5 s gives
            // the furnace time to take in the held coal if its door is open.
            PlayerRig.AimAt(_coal.transform.position);
            PlayerRig.Interact();
            PlayerRig.AimAt(new Vector3(0f, 1.75f, 5f));
            Engine.Run(1.5f);
        }

        /// <summary>
        /// Each coal is worth 100 toward the furnace's effect amount.
        /// </summary>
        void Coal() => _coal = Make<Pickupable>(CoalAt, p => p.gameObject.AddComponent<Coal>().EffectValue = 100, 0.1f);

        [Fact]
        public void CoalThrownIntoTheOpenFurnaceAndLitBringsItToTheRightHeat()
        {
            Furnace();
            Coal();
            Use(_igniter);
            Engine.Run(0.6f);
            // Igniting with no coal shows the flame briefly, but the furnace never counts as
            // burning.
            Assert.True(_furnace.FlameParticle.activeSelf && !_furnace.IsBurning);
            Engine.Run(2f);
            Assert.False(_furnace.FlameParticle.activeSelf);
            Near(Quaternion.identity, _igniter.transform.localRotation);

            ThrowCoalIn();
            // With the door shut the coal stays in hand and adds nothing.
            Assert.Equal(0, _furnace.CurrentEffectAmount);
            Assert.True(_coal.IsPickuped);
            // Opening takes in the coal already held, giving 100.
            Say("/CoalFurnace", "Open");
            Engine.Run(1.5f);
            Assert.Equal(100, _furnace.CurrentEffectAmount);
            for (int i = 0; i < 2; i++) ThrowCoalIn();
            Assert.Equal(300, _furnace.CurrentEffectAmount);
            Assert.True(_furnace.CoalPiles.TrueForAll(p => p.activeSelf));
            // After being taken in, the coal is back at CoalAt for the next throw.
            Near(CoalAt, _coal.transform.position);

            Use(_igniter);
            Engine.Run(2f);
            // At exactly 300 the lit furnace is both burning and done.
            Assert.True(_furnace.IsBurning && _furnace.IsDone);
            Assert.True(_furnace.BurningAudio.activeSelf && _furnace.BurningLights[0].gameObject.activeSelf);
            Assert.Equal(1, Posted("Sfx/Steam"));
            // -135 degrees, which is 300/400 of the dial's -180.
            Near(Quaternion.Euler(0f, 0f, -135f), _dial.transform.localRotation);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TooMuchCoalOverheatsTheFurnaceWhichGoesOutAndWantsNewCoal()
        {
            Furnace();
            Coal();
            Say("/CoalFurnace", "Open");
            // 300 before lighting, so one more coal afterwards gives 400.
            for (int i = 0; i < 3; i++) ThrowCoalIn();
            Use(_igniter);
            Engine.Run(1f);
            // 400 is past OverheatEffect 350: the furnace goes out, its amount drops to 0, the
            // piles are hidden and the steam loop stops.
            ThrowCoalIn();
            Engine.Run(1f);
            Assert.Equal(1, Posted("Sfx/Overheat"));
            Assert.False(_furnace.IsBurning || _furnace.IsDone);
            Assert.Equal(0, _furnace.CurrentEffectAmount);
            Assert.False(_furnace.CoalPiles.Exists(p => p.activeSelf));
            Assert.Equal(1, Posted("Sfx/Steam", Fabric.EventAction.StopSound));
            Engine.Run(1f);
            // After one more second the igniter and dial are both back at rest.
            Near(Quaternion.identity, _igniter.transform.localRotation);
            Near(Quaternion.identity, _dial.transform.localRotation);
        }

        [Fact]
        public void AFurnaceComesBackFromASaveWithItsCoalShownAndBurningWithoutItsIgnition()
        {
            Furnace();
            Coal();
            Say("/CoalFurnace", "Open");
            ThrowCoalIn();
            // Two coals, 200, before the save is loaded.
            ThrowCoalIn();
            Reload();
            Assert.Equal(200, _furnace.CurrentEffectAmount);
            // Two of the three piles are shown for 200.
            Assert.True(_furnace.CoalPiles[0].activeSelf && _furnace.CoalPiles[1].activeSelf && !_furnace.CoalPiles[2].activeSelf);
            Assert.True(_furnace.FurnaceClose.gameObject.activeSelf);

            ThrowCoalIn();
            Use(_igniter);
            Engine.Run(1f);
            Reload();
            Assert.True(_furnace.IsBurning && _furnace.IsDone);
            // One ignite sound in all: loading a burning furnace restores it without igniting
            // again.
            Assert.Equal(1, Posted("Sfx/Ignite"));
        }

        // The two pools with their needles, blockers, ladders and the big wheel, switched by the pump wheel.
        WaterPoolSwitch Pump(string guid = "pump")
        {
            var pump = Make<WaterPoolSwitch>(new Vector3(0.5f, 1.3f, 0.9f), w =>
            {
                w.CoalFurnace = _furnace;
                w.WaterPoolLeft = Child(w, "PoolLeft", new Vector3(-3f, 0f, 0f));
                w.WaterPoolRight = Child(w, "PoolRight", new Vector3(3f, 0f, 0f));
                // Created in a loop, then looked up by name to fill the blocker fields.
                foreach (var name in new[] { "BlockerRight", "BlockerLeft", "BlockerBox", "Ledge" }) Child(w, name);
                w.BlockerPoolRight = w.transform.Find("BlockerRight").gameObject;
                w.BlockerPoolLeft = w.transform.Find("BlockerLeft").gameObject;
                w.BlockerPoolLeftWithBox = w.transform.Find("BlockerBox").gameObject;
                w.BlockerLedge = w.transform.Find("Ledge").gameObject;
                w.PoolNeedleLeft = Child(w, "NeedleLeft");
                w.PoolNeedleRight = Child(w, "NeedleRight");
                w.BoxRigidBody = Child(w, "Box", new Vector3(-3f, 0f, 0f), typeof(Rigidbody)).GetComponent<Rigidbody>();
                // Kinematic, so the box does not fall while the pools are being set.
                w.BoxRigidBody.isKinematic = true;
                w.LeftLadder = Part<Ladder>(w, "LadderLeft");
                w.RightLadder = Part<Ladder>(w, "LadderRight");
                w.RotatingWheel = Child(w, "BigWheel");
                w.BigWheelSound = Sfx("Sfx/BigWheel");
                w.LeftWaterParticles = new List<ParticleSystem> { Part<ParticleSystem>(w, "LeftWater") };
                w.WaterFillSpeed = 2f;
                w.RightWheelRotationAngles = new Vector3(0f, 0f, 90f);
                w.LeftWheelRotationAngles = new Vector3(0f, 0f, -90f);
                Saved(w, guid);
            });
            Engine.Frame();
            return pump;
        }

        /// <summary>
        /// A pool's water level is its local height.
        /// </summary>
        static float Level(GameObject pool) => pool.transform.localPosition.y;

        [Fact]
        public void ThePumpWorksOnlyWithTheFurnaceDoneAndCyclesThePoolsLeftMiddleRightMiddle()
        {
            // PumpDead is the furnace's PumpNotWorkingEvent, used below to check it ran.
            Events("PumpDead");
            Furnace();
            var pump = Pump();
            // Left setting: the left pool high at 91.11, the right low at 89.35, and only the left
            // ladder disabled.
            Assert.Equal(91.11f, Level(pump.WaterPoolLeft), 2);
            Assert.Equal(89.35f, Level(pump.WaterPoolRight), 2);
            Assert.True(pump.LeftLadder.Disabled && !pump.RightLadder.Disabled);

            // Used before the furnace is done: the event runs and the setting stays Left.
            Use(pump);
            Engine.Frame();
            Assert.True(Ran("PumpDead"));
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.Left, pump.CurrentSetting);

            // Lighting the furnace through the story is enough for the big wheel to start turning.
            Say("/CoalFurnace", "LightFurnace");
            Engine.Run(0.5f);
            Assert.True(Posted("Sfx/BigWheel") == 1 && pump.RotatingWheel.transform.localRotation != Quaternion.identity);

            Use(pump);
            Engine.Run(2f);
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.MiddleOne, pump.CurrentSetting);
            // Both pools meet at the midpoint, (91.11 + 89.35) / 2 = 90.23.
            Assert.Equal(90.23f, Level(pump.WaterPoolLeft), 2);
            Assert.Equal(90.23f, Level(pump.WaterPoolRight), 2);
            Assert.True(pump.BlockerPoolLeft.activeSelf && pump.BlockerPoolRight.activeSelf && pump.LeftLadder.Disabled && pump.RightLadder.Disabled);
            // At a middle setting the needle sits at 0.2 × 0.25 = 0.05.
            Assert.Equal(0.2f * 0.25f, pump.PoolNeedleLeft.transform.localPosition.y, 3);

            Use(pump);
            Engine.Run(2f);
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.Right, pump.CurrentSetting);
            // Right setting: the right pool is now the high one.
            Assert.Equal(91.11f, Level(pump.WaterPoolRight), 2);
            Assert.True(pump.RightLadder.Disabled && !pump.LeftLadder.Disabled && !pump.BlockerPoolLeft.activeSelf);
            Use(pump);
            Engine.Run(2f);
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.MiddleTwo, pump.CurrentSetting);

            Object.Destroy(pump.gameObject);
            Engine.Frame();
            // Rebuilt with the same guid: MiddleTwo and its level are restored.
            pump = Pump();
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.MiddleTwo, pump.CurrentSetting);
            Assert.Equal(90.23f, Level(pump.WaterPoolRight), 2);
            // From MiddleTwo the next step is Left, not Right, so the two middle settings keep
            // track of which way the cycle runs.
            Use(pump);
            Engine.Run(2f);
            Assert.Equal(WaterPoolSwitch.WaterPoolSetting.Left, pump.CurrentSetting);
            Assert.False(pump.LeftWaterParticles[0].isPlaying);

            // Loaded again after its Start: the pools are set at once, with no water left running.
            pump.gameObject.SetActive(false);
            // Turning the object off and on again sets the pools at once, without restarting the
            // water particles.
            pump.gameObject.SetActive(true);
            Assert.False(pump.LeftWaterParticles[0].isPlaying);
        }

        [Fact]
        public void ACrateInTheBoxAreaIsLockedAtAMiddleLevelAndFreedAtTheOthers()
        {
            Furnace();
            var pump = Pump();
            Say("/CoalFurnace", "LightFurnace");
            // Tagged Movable and placed inside the box area's trigger, which is built next.
            var crate = Make<Movable>(new Vector3(5f, 0.25f, 5f), m => m.GetComponent<BoxCollider>().size = Vector3.one * 0.5f, 0);
            crate.tag = "Movable";
            Make<WaterPoolBoxArea>(new Vector3(5f, 0.3f, 5f), a => { a.WaterPoolSwitch = pump; a.GetComponent<BoxCollider>().isTrigger = true; }, 1f);
            // The trigger has registered the crate; at the Left setting it stays free.
            Engine.Run(0.2f);
            Assert.False(crate.Disabled);

            Use(pump);
            Engine.Run(2f);
            // At MiddleOne the crate is locked: disabled, kinematic and without a collider, and
            // the box-specific blocker replaces the plain left one.
            Assert.True(crate.Disabled && crate.GetComponent<Rigidbody>().isKinematic && !crate.GetComponent<Collider>().enabled);
            Assert.True(pump.BlockerPoolLeftWithBox.activeSelf && !pump.BlockerPoolLeft.activeSelf && !pump.BlockerLedge.activeSelf);
            Use(pump);
            Engine.Run(0.2f);
            // Still locked 0.2 s into the change to Right.
            Assert.True(pump.IsChanging && crate.Disabled && crate.GetComponent<Rigidbody>().isKinematic);
            Engine.Run(1.8f);
            // Once the change to Right has finished, the crate is free and no longer kinematic.
            Assert.False(crate.Disabled || crate.GetComponent<Rigidbody>().isKinematic);
        }
    }
}
