/*
 * Central audio entry point: static methods post sound events to Fabric's EventManager, track
 * nested sound zones and set the master AudioMixer's sound-effects and dialogue volumes. Most
 * static calls first check Instance, set by the first enabled AudioManager, so they do nothing
 * before one exists. Zones form a list in entry order, and leaving one replays the most recent
 * remaining zone. Volume changes go through FadeVolumeTo, which either sets decibels at once or
 * runs coroutines on the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric;
using UnityEngine;
using UnityEngine.Audio;

namespace Sound
{
	public class AudioManager : MonoBehaviour
	{ 
		/// <summary>
		/// Set by the first instance to be enabled; later ones destroy their own GameObject.
		/// </summary>
		public static AudioManager Instance;
		/// <summary>
		/// Set by MuteSounds and cleared by ResetSounds; while set, MuteSounds and LowerVolume
		/// return at once.
		/// </summary>
		public static bool Mute;

		public AudioMixer MasterMixer;
		private const string SoundEffectsVolumeName = "SoundEffectsVolume";
        private const string DialogVolumeName = "DialogueVolume";
		/// <summary>
		/// -80 dB, written to both mixer parameters to silence them.
		/// </summary>
		private const float MinimumVolume = -80f;
		/// <summary>
		/// Applied in linear units: an option value of 0.8 becomes 0.24.
		/// </summary>
		private const float LoweredVolumeMultiplier = 0.3f;

		public enum SoundEffectAction
		{
			Play,
			Stop,
			Pause,
			Unpause,
			SetVolume,
			SetPitch
		}
        
		/// <summary>
		/// Zones currently entered, in entry order; Remove drops only the first matching entry when
		/// one is entered twice.
		/// </summary>
		private List<SoundZoneData> _currentZoneDatas = new List<SoundZoneData>(); 

		/// <summary>
		/// The surviving object persists across scene loads.
		/// </summary>
		private void OnEnable()
		{
		    if (Instance == null)
			{
			    Instance = this;
			}
		    else if (Instance != this)
			{
			    Destroy(gameObject);
			}
		    DontDestroyOnLoad(gameObject);
		}
		
		/// <summary>
		/// Posts by the event's name with the given action; parameter carries values such as the
		/// volume for SetVolume.
		/// </summary>
		public static void QueueEvent(SoundEvent soundEvent, EventAction soundAction, GameObject gameObject = null, object parameter = null)
		{
		    bool success;
		    if (Instance != null)
		    {
				success = EventManager.Instance.PostEvent(soundEvent.EventName, soundAction, parameter, gameObject);
		    }		

		}

		/// <summary>
		/// Plays the event on the one game object named, whichever name the caller uses for it.
		/// </summary>
		public static void QueueEvent(SoundEvent soundEvent, GameObject gameObject = null, GameObject parent = null, GameObject camera = null, GameObject attachToGameobject = null)
		{
			// Uses the first non-null in the order gameObject, parent, camera, attachToGameobject;
			// the rest are ignored.
			QueueEvent(soundEvent, EventAction.PlaySound, gameObject ?? parent ?? camera ?? attachToGameobject);
		}

		public static void QueueEvent(string soundEventName, GameObject gameObject = null)
		{
			QueueEvent(soundEventName, EventAction.PlaySound, gameObject);
		}

		public static void QueueEvent(string soundEventName, EventAction soundAction, GameObject attachTo = null, object parameter = null)
		{
		    bool success;
		    if (Instance != null)
		    {
		        success = EventManager.Instance.PostEvent(soundEventName, soundAction, parameter, attachTo);
		    }
		}

		public static void QueueEvent(Assets.Scripts.Sound.SoundTrigger.SoundCommand soundCommand, GameObject attachTo = null)
		{
			bool success;
			if (Instance != null)
			{
				// The command's Action is mapped to Fabric's action and its Value sent as the
				// parameter.
				success = EventManager.Instance.PostEvent(soundCommand.EventName, ConvertToFabricAction(soundCommand.Action), soundCommand.Value, attachTo);
			}
		}

		public static void PlaySoundAfter(SoundEvent soundEvent, float delay, GameObject attachTo = null)
		{
		    if (Instance != null)
		    {
				Instance.StartCoroutine(Instance.WaitToPlaySound(soundEvent, delay, attachTo));	
		    }
		}

	    /// <summary>
	    /// Maps each of the six actions one to one; any other value falls back to UnloadBank.
	    /// </summary>
	    public static EventAction ConvertToFabricAction(SoundEffectAction action)
		{
			switch(action)
			{ 
				case SoundEffectAction.Pause:
				return EventAction.PauseSound;
				case SoundEffectAction.Unpause:
				return EventAction.UnpauseSound;
				case SoundEffectAction.Play:
				return EventAction.PlaySound;
				case SoundEffectAction.Stop:
				return EventAction.StopSound;
				case SoundEffectAction.SetVolume:
				return EventAction.SetVolume;
				case SoundEffectAction.SetPitch:
				return EventAction.SetPitch;
				default:
				return EventAction.UnloadBank;
			}
		}
        
		/// <summary>
		/// WaitForSeconds uses scaled time, so the delay stretches with Time.timeScale.
		/// </summary>
		private IEnumerator WaitToPlaySound(SoundEvent soundEvent, float delay, GameObject attachTo)
		{
			yield return new WaitForSeconds(delay);
			QueueEvent(soundEvent, EventAction.PlaySound, attachTo);
		}

		/// <summary>
		/// A non-additive zone stops the sounds of every listed zone before playing its own, but
		/// those zones stay listed. Example: entering A then non-additive B stops A and plays B;
		/// exiting B stops B and replays A.
		/// </summary>
		public static void EnterSoundZone(SoundZoneData soundZoneData)
		{
		    if (Instance != null)
		    {
                // If there is previous sounds and this one doesn't add the sound to the existing ones then stop those sounds first
                if (Instance._currentZoneDatas.Count > 0 && soundZoneData.Additative == false)
		        {
		            StopAllSounds();
		        }

                PlaySoundsIn(soundZoneData);

                Instance._currentZoneDatas.Add(soundZoneData);    
		    }
		}

		public static void ExitSoundZone(SoundZoneData soundZoneData)
		{
		    if (Instance != null)
		    {
                // Stop sounds belonging to zone
                StopSoundsIn(soundZoneData);

                // Remove from collection
                Instance._currentZoneDatas.Remove(soundZoneData);

                // If there is sounds from other zones  - re-play them
                if (Instance._currentZoneDatas.Count > 0)
		        {
		            // Only the most recently entered remaining zone is replayed, not every
		            // remaining one.
		            PlaySoundsIn(Instance._currentZoneDatas.Last());
		        }                
		    }
        }

		private static void PlaySoundsIn(SoundZoneData soundZoneData)
		{
			var sounds = soundZoneData.SoundCommands;
			foreach (var soundZoneCommand in sounds)
			{
			    // For such commands a SetVolume post carrying Volume goes out before the PlaySound
			    // for the same event.
			    if (soundZoneCommand.SetVolume)
			    {
					QueueEvent(soundZoneCommand.SoundEvent, EventAction.SetVolume, null, soundZoneCommand.Volume);
				}
				QueueEvent(soundZoneCommand.SoundEvent, EventAction.PlaySound);
			}
		}

        private static void StopAllSounds()
		{
		    foreach (var zoneData in Instance._currentZoneDatas)
		    {
		        StopSoundsIn(zoneData);
		    }
		}

	    private static void StopSoundsIn(SoundZoneData soundZoneData)
		{
            var sounds = soundZoneData.SoundCommands;
            foreach (var soundZoneCommand in sounds)
			{
			    QueueEvent(soundZoneCommand.SoundEvent, EventAction.StopSound);
			}
		}

		/// <summary>
		/// Writes -80 dB directly and leaves the option values alone, so ResetSounds can restore
		/// them.
		/// </summary>
		public static void MuteSounds()
		{
			if(Instance == null || Mute)
			{
				return;
			}
			Mute = true;

			Instance.MasterMixer.SetFloat(SoundEffectsVolumeName, MinimumVolume);
            Instance.MasterMixer.SetFloat(DialogVolumeName, MinimumVolume);
		}

		public static void ResetSounds(float fadeTime = 0)
		{
			if(Instance == null)
			{
				return;
			}
			Mute = false;
			// Restores both volumes from the options, dialogue included.
			FadeVolumeTo(Game.Options.OptionsManager.SfxVolumeMixerVolume.Value, Game.Options.OptionsManager.DialogVolume.Value, fadeTime, true);
		}

		private static void FadeVolumeTo(float targetSFXVolume, float targetDialogVolume, float fadeTime, bool setDialog)
		{
			// Below 0.01 s the decibel value is set at once. Example: fadeTime 0.5 gives speed 2,
			// so going from 0.8 to 0.24 takes 0.28 s.
			if(fadeTime >= 0.01f)
			{
				// A fade at or above 0.01 s moves 1 linear unit per fadeTime.
				Instance.StartCoroutine(Instance.FadeVolume(SoundEffectsVolumeName, targetSFXVolume, 1f / fadeTime));
				if(setDialog)
				{
					Instance.StartCoroutine(Instance.FadeVolume(DialogVolumeName, targetDialogVolume, 1f / fadeTime));
				}
			}
			else
			{
				Instance.MasterMixer.SetFloat(SoundEffectsVolumeName, Game.Options.OptionsManager.ConvertLinearToDecibel(targetSFXVolume));
				if(setDialog)
				{
					Instance.MasterMixer.SetFloat(DialogVolumeName, Game.Options.OptionsManager.ConvertLinearToDecibel(targetDialogVolume));
				}
			}
		}

		/// <summary>
		/// With setDialog false only sound effects are lowered and dialogue stays where it is.
		/// </summary>
		public static void LowerVolume(float fadeTime = 0, bool setDialog = true)
		{
			if(Instance == null || Mute)
			{
				return;
			}

			FadeVolumeTo(
			Game.Options.OptionsManager.SfxVolumeMixerVolume.Value * LoweredVolumeMultiplier, 
			Game.Options.OptionsManager.DialogVolume.Value * LoweredVolumeMultiplier, 
			fadeTime, 
			setDialog);
		}

		/// <summary>
		/// Reads the current dB, converts it to linear and steps toward the target by speed per
		/// unscaled second, so it keeps moving with time scale at zero; it ends once within 0.01 of
		/// the target.
		/// </summary>
		private IEnumerator FadeVolume(string volumeName, float target, float speed)
		{
			float currentVolume;
			Instance.MasterMixer.GetFloat(volumeName, out currentVolume);
			float currentVolumeLinear = Game.Options.OptionsManager.ConvertDecibelToLinear(currentVolume);

			while(true)
			{
				currentVolumeLinear = Mathf.MoveTowards(currentVolumeLinear, target, Time.unscaledDeltaTime * speed);
				Instance.MasterMixer.SetFloat(volumeName, Game.Options.OptionsManager.ConvertLinearToDecibel(currentVolumeLinear));
				if(Math.Abs(currentVolumeLinear - target) < 0.01f)
				{
					break;
				}
				yield return null;
			}
		}
	}
}
