/*
 * Plays one-shot sound effects through the AudioSource on this object, looking clips up by name
 * under Resources/Audio and caching them in a dictionary. The static instance points at the most
 * recently awakened manager for global access. The on/off switch is stored in the PlayerPrefs key
 * ttjlr_sfx_on, which Awake defaults to 1 and copies into playSfx. UpdateSfxToggle must be called
 * again after that key changes. Clips are preloaded in Start, and any other name loads on first
 * request.
 */
using Dorromex.ExtensionMethods;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ZenroLio
{
	public class AudioManager : MonoBehaviour
	{
		public static AudioManager instance;
		public bool playSfx = true;

		AudioSource audioSource;

		Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

		void Awake()
		{
			instance = this;

			// Only a missing key is seeded, so a stored 0 keeps effects off across restarts.
			if (!PlayerPrefs.HasKey("ttjlr_sfx_on"))
			{
				PlayerPrefs.SetInt("ttjlr_sfx_on", 1);
			}

			UpdateSfxToggle();
		}

		void Start()
		{
			// PlaySfx needs Start to have run first, because audioSource is only assigned here.
			audioSource = GetComponent<AudioSource>();

			// Pre-load IN-GAME sfx ONLY
			audioClips["zapsplat_warfare_knife_swish_air_slash_movement_004"] = Resources.Load<AudioClip>("Audio/zapsplat_warfare_knife_swish_air_slash_movement_004");
			// Keys are file names under Resources/Audio, and a repeated key just reloads and
			// overwrites the same entry.
			audioClips["StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V2"] = Resources.Load<AudioClip>("Audio/StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V2");
			audioClips["F_TYPE_FIRE_UP_PULL_AWAY_V1"] = Resources.Load<AudioClip>("Audio/F_TYPE_FIRE_UP_PULL_AWAY_V1");
			audioClips["F_TYPE_FIRE_UP_PULL_AWAY_V2"] = Resources.Load<AudioClip>("Audio/F_TYPE_FIRE_UP_PULL_AWAY_V2");
			audioClips["CAR_GAS PEDAL SOUND_V1"] = Resources.Load<AudioClip>("Audio/CAR_GAS PEDAL SOUND_V1");
			audioClips["F_TYPE_FIRE_UP_PULL_AWAY_V4"] = Resources.Load<AudioClip>("Audio/F_TYPE_FIRE_UP_PULL_AWAY_V4");
			audioClips["multimedia_pop_up_alert_tone_1"] = Resources.Load<AudioClip>("Audio/multimedia_pop_up_alert_tone_1");
			audioClips["dustyroom_multimedia_simple_select_blip"] = Resources.Load<AudioClip>("Audio/dustyroom_multimedia_simple_select_blip");
			audioClips["zapsplat_warfare_knife_swish_air_slash_movement_004"] = Resources.Load<AudioClip>("Audio/zapsplat_warfare_knife_swish_air_slash_movement_004");
			audioClips["zapsplat_household_hand_lotion_tube_lid_click_close_12791"] = Resources.Load<AudioClip>("Audio/zapsplat_household_hand_lotion_tube_lid_click_close_12791");
			audioClips["CAR_GAS PEDAL SOUND_V2"] = Resources.Load<AudioClip>("Audio/CAR_GAS PEDAL SOUND_V2");
			audioClips["zapsplat_household_hand_lotion_tube_lid_click_close_12791"] = Resources.Load<AudioClip>("Audio/zapsplat_household_hand_lotion_tube_lid_click_close_12791");
			audioClips["StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V1"] = Resources.Load<AudioClip>("Audio/StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V1");
			audioClips["V8closest DRIVEBY_"] = Resources.Load<AudioClip>("Audio/V8closest DRIVEBY_");
			audioClips["Engine on + accelerate_V3"] = Resources.Load<AudioClip>("Audio/Engine on + accelerate_V3");
			audioClips["zapsplat_warfare_knife_swish_air_slash_movement_004"] = Resources.Load<AudioClip>("Audio/zapsplat_warfare_knife_swish_air_slash_movement_004");
		}

		public void PlaySfx(string clipName)
		{
			// Names that were not preloaded are loaded on first use and cached. A name with no
			// asset is cached as null, so later calls skip the load and only log.
			if (!audioClips.ContainsKey(clipName))
			{
				// try to load and cache new clip creates some performance hit!
				audioClips[clipName] = Resources.Load<AudioClip>("Audio/" + clipName);
			}

			// A null clip is only logged, and the call still goes on to the clip overload.
			if (audioClips[clipName] == null)
			{
				Debug.Log("Error: Cannot play audio clip " + clipName);
			}

			PlaySfx(audioClips[clipName]);
		}

		public void PlaySfx(AudioClip clip)
		{
			// With effects switched off nothing plays, but the loading and caching in the string
			// overload still happen.
			if (!playSfx)
			{
				return;
			}

			audioSource.PlayOneShot(clip);
		}

		public void UpdateSfxToggle()
		{
			// Any stored value other than 1 counts as off.
			playSfx = PlayerPrefs.GetInt("ttjlr_sfx_on") == 1;
		}
	}
}
