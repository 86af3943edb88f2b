/*
 * Defines a ScriptableObject asset that holds three lists of sound commands for one zone. Plain
 * commands pair a SoundEvent with an optional volume. Random commands add a minimum and maximum
 * time interval and a start offset. Volume-variation commands hold a 0–1 volume range, a speed
 * with its start offset, and a chance and amount of randomness. The NonSerialized fields
 * (CurrentTime, Timer, RandomnessTimer) are not saved in the asset, so they are left for the code
 * that plays these commands to keep.
 */
namespace Sound {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class SoundZoneData : ScriptableObject {

        [Serializable]
        public class SoundZoneCommand {


            public SoundEvent SoundEvent = null;
            public bool SetVolume = false;
            [Range(0.0f, 1.0f)]
            public float Volume;
        }
        [Serializable]
        public class SoundZoneRandomCommand {

            public SoundEvent SoundEvent = null;
            public bool SetVolume = false;
            [Range(0.0f, 1.0f)]
            public float Volume;

            public float MinTimeInterval;
            public float MaxTimeInterval;
            public float StartOffsetInterval = 0.0f;
            /// <summary>
            /// Because it is not serialized, CurrentTime takes its initializer value of 0 when the
            /// asset is loaded, not any value saved in the editor.
            /// </summary>
            [NonSerialized]
            public float CurrentTime = 0.0f;
        }

        [Serializable]
        public class SoundZoneVolumeVariationCommand {
            public SoundEvent SoundEvent = null;
            [Range(0.0f, 1.0f)]
            public float MinVolume = 0.0f;
            [Range(0.0f, 1.0f)]
            public float MaxVolume;
            public float Speed;
            public float SpeedStartOffset = 0.0f;

            [Range(0.0f, 1.0f)]
            public float RandomnessOccurrence = 0.0f;
            public float RandomnessAmount = 0.0f;

            [NonSerialized]
            public float Timer = 0.0f;
            [NonSerialized]
            public float RandomnessTimer = 0.0f;
        }

        public bool Additative = false;

        public List<SoundZoneCommand> SoundCommands;
        public List<SoundZoneRandomCommand> RandomSoundCommands;
        public List<SoundZoneVolumeVariationCommand> VolumeVariationCommands;
    }
}
