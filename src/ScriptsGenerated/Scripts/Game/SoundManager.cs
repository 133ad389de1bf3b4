/*
 * Wraps Wwise calls through AkSoundEngine behind a singleton that is lazily created from a
 * Resources prefab. It posts events looked up in the sound database and sets RTPCs, switches and
 * the context state. Music and SFX mute settings persist in PlayerPrefs as 0 (muted) or 100 and
 * are mirrored onto the volume RTPCs. SetInitalValues seeds missing keys and pushes the saved
 * state to the engine, so it belongs at startup.
 */
using UnityEngine;

namespace Assets.Scripts
{
public class SoundManager : MonoBehaviour
{
	private const string MusicVolumeKey = "MusicVolumeKey";
	private const string SfxVolumeKey = "SfxVolumeKey";
	private static SoundManager _instance = null;
	public static SoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// On first access, the prefab is instantiated and marked to survive scene loads,
				// so later accesses reuse the same component.
				var soundManagerGO = Instantiate(Resources.Load("SoundManager") as GameObject);
				if (soundManagerGO != null)
				{
					_instance = soundManagerGO.GetComponent<SoundManager>();
					DontDestroyOnLoad(_instance);
				}
			}
			return _instance;
		}
	}

	public void SetInitalValues()
	{
		//4337 check if it is the first time the player launch the game
		if (!PlayerPrefs.HasKey(MusicVolumeKey))
		{
			PlayerPrefs.SetInt(MusicVolumeKey, 100);
		}
		if (!PlayerPrefs.HasKey(SfxVolumeKey))
		{
			PlayerPrefs.SetInt(SfxVolumeKey, 100);
		}
		//4337 Mute if it is the case
		if (PlayerPrefs.GetInt(MusicVolumeKey) == 0)
		{
			MuteMusic();
		}
		else
		{
			UnmuteMusic();
		}
		if (PlayerPrefs.GetInt(SfxVolumeKey) == 0)
		{
			MuteSfx();
		}
		else
		{
			UnmuteSfx();
		}
	}

	public bool IsMusicMuted
	{
		get
		{
			return PlayerPrefs.GetInt(MusicVolumeKey) == 0;
		}
	}

	public bool IsSfxMuted
	{
		get
		{
			return PlayerPrefs.GetInt(SfxVolumeKey) == 0;
		}
	}

	public void PlaySound(GameSound gameSound, GameObject targetGameObject)
	{
		if (Mono.AkSoundsDataBank.Instance.SoundList.ContainsKey(gameSound))
		{
			var wiseEventID = Mono.AkSoundsDataBank.Instance.SoundList[gameSound];
			// A zero id means the sound has an entry in the database but no Wwise event assigned,
			// so a warning is logged instead of posting.
			if (wiseEventID == 0)
			{
				Debug.LogWarning("SOUND " + gameSound + " NOT SET !");
			}
			else
			{
				AkSoundEngine.PostEvent((uint)wiseEventID, targetGameObject);
			}
		}
		else
		{
			Debug.LogWarning("SOUND " + gameSound + " NOT PRESENT IN SOUND DB !");
		}
	}

	public void PlaySound(GameSound gameSound)
	{
		PlaySound(gameSound, gameObject);
	}

	public void SetRtpc(string rtpcName, uint value)
	{
		AkSoundEngine.SetRTPCValue(rtpcName, value);
	}

	public void SetSwitch(string group, string state, GameObject switchGameObject)
	{
		AkSoundEngine.SetSwitch(group, state, switchGameObject);
	}

	public void SetContextState(ContextState state)
	{
		AkSoundEngine.SetState("ContextState", state.ToString());
	}

	/// <summary>
	/// Changes only the RTPC; the saved music setting is left as it is, unlike MuteSfx.
	/// </summary>
	public void MuteMusic()
	{
		SetRtpc(GlobalConstants.MusicVolumeRtpc, 0);
	}

	public void UnmuteMusic()
	{
		SetRtpc(GlobalConstants.MusicVolumeRtpc, 100);
	}

	public void ToggleMusic()
	{
		// SetRtpc does not touch PlayerPrefs, so both lines read the old state and flip it. For
		// example, a stored 0 sends 100 to the RTPC and saves 100.
		SetRtpc(GlobalConstants.MusicVolumeRtpc, (uint)(IsMusicMuted ? 100 : 0));
		PlayerPrefs.SetInt(MusicVolumeKey, IsMusicMuted ? 100 : 0);
	}

	public void MuteSfx()
	{
		SetRtpc(GlobalConstants.SfxVolumeRtpc, 0);
		PlayerPrefs.SetInt(SfxVolumeKey, 0);
	}

	public void UnmuteSfx()
	{
		SetRtpc(GlobalConstants.SfxVolumeRtpc, 100);
		PlayerPrefs.SetInt(SfxVolumeKey, 100);
	}

	public void ToggleSfx()
	{
		SetRtpc(GlobalConstants.SfxVolumeRtpc, (uint)(IsSfxMuted ? 100 : 0));
		PlayerPrefs.SetInt(SfxVolumeKey, IsSfxMuted ? 100 : 0);
	}
}
}
