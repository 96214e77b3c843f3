/*
 * Plays background music, jingles and sound effects through one scene instance that the static
 * methods reach via soundUtil, so Awake must run before any static call. BGM uses two
 * AudioSources: an intro source played once, and a looping source delayed by the intro clip's
 * length. Their clips are held in bgmClip_I and bgmClip and filled by LoadBgmData. Frame-counted
 * coroutines fade BGM in and out, sharing the static fade_count and doing_fadeout, and a new track
 * waits for any running fade-out before it starts. Sound effects and jingles each get a fresh
 * AudioSource component, which a coroutine destroys after a non-looping clip ends; a non-looping
 * jingle also pauses BGM while it plays and resumes it afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 音の再生処理を行うスクリプトクラス
/// </summary>
public class SoundUtil : MonoBehaviour
{
	/// <summary>
	/// Maps a BGM number to its CSV row; it is built by coSoundListLoad and read by coPlayResource,
	/// so it stays null until that load has finished.
	/// </summary>
	private static Dictionary<int, SoundData>	soundList;

	////////////////////////////////////////////////////////////////////////////////////////////////////////
	// サウンド音量定義
	////////////////////////////////////////////////////////////////////////////////////////////////////////
	public static float	se_volume = 1f;
	public static float jingle_volume = 1f;
	public static float bgm_volume = 1f;
	/// <summary>
	/// Scale factors applied by the set*Volume methods; for example setBgmVolume(1) stores 0.8 in
	/// bgm_volume, while setJingleVolume(1) stores 1.
	/// </summary>
	private static float se_volume_offset = 0.8f;
	private static float jingle_volume_offset = 1f;
	private static float bgm_volume_offset = 0.8f;

	/// <summary>
	/// Several names share one value (TITLE and bgm005 are both 1), so either name selects the same
	/// slot; PlayBGM treats values below 1, such as BGM_NON, as a request to fade out.
	/// </summary>
	public enum BGM {
		BGM_NON = -1,
		TITLE			= 1,
		bgm005			= 1,
		ROOM			= 2,
		bgm001			= 2,
		DUNGEON_A		= 3,
		bgm002			= 3,
		DUNGEON_B		= 4,
		bgm003			= 4,
		BATTLE			= 5,
		bgm004			= 5,
		bgm006          = 6,
        bgm007			= 7,
	};

	public enum JINGLE {
		none = -1,
		jingle001 = 1,
		jingle002 = 2,
		jingle003 = 3,
		jingle004 = 4,
		jingle005 = 5,
		jingle006 = 6,
		jingle007 = 7,
	};

	/// <summary>
	/// OK and NO share values with se001 and se002; PlaySe maps value n to seList[n - 1] and
	/// returns null for SE_NA, SE_NON or anything past the end of seList.
	/// </summary>
	public enum SE {
		SE_NA = -2,
		SE_NON = -1,
		OK = 1,
		se001 = 1,
		NO = 2,
		se002 = 2,
		se003 = 3,
		se004 = 4,
		se005 = 5,
		se006 = 6,
		se007 = 7,
		se008 = 8,
		se009 = 9,
		se010 = 10,
		se011 = 11,
		se012 = 12,
		se013 = 13,
		se014 = 14,
		se015 = 15,
		se016 = 16,
		se017 = 17,
		se018 = 18,
		se019 = 19,
		se020 = 20,
		se021 = 21,
		se022 = 22,
		se023 = 23,
		se024 = 24,
		se025 = 25,
		se026 = 26,
		se027 = 27,
		se028 = 28,
		se029 = 29,
		se030 = 30,
		se031 = 31,
		se032 = 32,
		se033 = 33,
		se034 = 34,
		se035 = 35,
		se036 = 36,
		se037 = 37,
		se038 = 38,
		se039 = 39,
		se040 = 40,
		se041 = 41,
		se042 = 42,
		se043 = 43,
		se044 = 44,
		se045 = 45,
		se046 = 46,
		se047 = 47,
		se048 = 48,
		se049 = 49,
		se050 = 50,
		se051 = 51,
		se052 = 52,
		se053 = 53,
		se054 = 54,
		se055 = 55,
		se056 = 56,
		se057 = 57,
		se058 = 58,
		se059 = 59,
		se060 = 60,
		se061 = 61,
		se062 = 62,
		se063 = 63,
		se064 = 64,
		se065 = 65,
		se066 = 66,
		se067 = 67,
		se068 = 68,
		se069 = 69,
		se070 = 70,
		se071 = 71,
		se072 = 72,
		se073 = 73,
		se074 = 74,
		se075 = 75,
		se076 = 76,
		se077 = 77,
		se078 = 78,
		se079 = 79,
		se080 = 80,
		se081 = 81,
		se082 = 82,
		se083 = 83,
		se084 = 84,
		se085 = 85,
		se086 = 86,
		se087 = 87,
		se088 = 88,
		se089 = 89,
		se090 = 90,
		se091 = 91,
		se092 = 92,
		se093 = 93,
		se094 = 94,
		se095 = 95,
		se096 = 96,
		se097 = 97,
		se098 = 98,
		se099 = 99,
		se100 = 100,
		se101 = 101,
		se102 = 102,
		se103 = 103,
		se104 = 104,
		se105 = 105,
		se106 = 106,
		se107 = 107,
		se108 = 108,
		se109 = 109,
		se110 = 110,
		se111 = 111,
		se112 = 112,
		se113 = 113,
		se114 = 114,
		se115 = 115,
		se116 = 116,
		se117 = 117,
		se118 = 118,
		se119 = 119,
		se120 = 120,
		se121 = 121,
		se122 = 122,
		se123 = 123,
		se124 = 124,
		se125 = 125,
		se126 = 126,
		se127 = 127,
	};

	/// <summary>
	/// Set in Awake and read through soundUtil by every static method.
	/// </summary>
	private static SoundUtil _soundUtil;

	public AudioClip[] bgmList_I;
	public AudioClip[] bgmList;
	public AudioClip[] seList;
	public AudioClip[] jingleList;
	
	/// <summary>
	/// Indexed by BGM number minus one; Awake sizes both lists to bgm_name.Length and LoadBgmData
	/// replaces the placeholders with loaded clips.
	/// </summary>
	public List<AudioClip>	bgmClip_I = new List<AudioClip>();
	public List<AudioClip>	bgmClip = new List<AudioClip>();
	public List<AudioClip>	seClip = new List<AudioClip>();
	/// <summary>
	/// Gets one entry per PlayJingle call; coPlayJingle and FadeoutJingle look entries up by jingle
	/// number, and an entry is removed when its non-looping jingle ends.
	/// </summary>
	private List<PlayingJingle>	playingJingles = new List<PlayingJingle>();

	public static bool	isPausing = false;

	public AudioSource _bgm_audio;
	public AudioSource _bgm_audio_i;
	
	/// <summary>
	/// Number of the requested track, set in coPlayBGM once the fade-out ends and reset to -1 by
	/// StopBGM; PlayBGM ignores a request equal to it.
	/// </summary>
	private static int bgm_no = -1;
	
	/// <summary>
	/// Shared by coFadeout, coFadein and coPlayBGM: while it is true, a fade-in stops touching the
	/// volume and a pending coPlayBGM waits.
	/// </summary>
	public static bool doing_fadeout = false;
	public static int fade_count = 0;

	private class SoundData
	{
		public int bgm_no;
		public string bgm_name;
	}
	
	/// <summary>
	/// fade_frame is the length of a requested fade and fade_count the frames left; both at zero
	/// means no fade is pending.
	/// </summary>
	private class PlayingJingle {
		public JINGLE no = JINGLE.none;
		public AudioSource audio;
		public int fade_frame = 0;
		public int fade_count = 0;
	};
	
	public bool is_load_error = false;
	
	public static SoundUtil soundUtil
	{
		get {
			return _soundUtil;
		}
	}

	/// <summary>
	/// Registers this instance for the static API and creates both BGM sources up front, so the
	/// lazy getters rebuild them only if they have been destroyed.
	/// </summary>
	void Awake() {
		_soundUtil = this;
	
		_bgm_audio = gameObject.AddComponent<AudioSource>();
		_bgm_audio.volume = bgm_volume;
		
		_bgm_audio_i = gameObject.AddComponent<AudioSource> ();
		_bgm_audio_i.volume = bgm_volume;
		
		// One placeholder slot per bgm_name entry (LoadBgmData fills slot i from bgm_name[i]), and
		// PlayBGM checks numbers against that count. For example, a Length of 7 gives 7 slots, so BGM 1..7 are accepted.
		for (int i = 0; i < BgmDataLoaderManager.bgm_name.Length; i++) {
			bgmClip.Add (new AudioClip ());
			bgmClip_I.Add (new AudioClip ());
		}

		isPausing = false;
	}

	void Start() {
		SystemSaveDataManager.ResumeSoundVolume();
	}

	/// <summary>
	/// CSVファイル(サウンドリスト)読み込み処理
	/// </summary>
	public void SoundListLoad ()
	{
		StartCoroutine(coSoundListLoad ());
	}

	/// <summary>
	/// CSVファイル(サウンドリスト)読み込み処理
	/// （コルーチン）
	/// </summary>
	private IEnumerator coSoundListLoad ()
	{
		string path = "Sound/SoundList";
		// The asset is loaded before the first yield, and text.text is read one frame later.
		TextAsset text = Resources.Load ("/Archive/" + path) as TextAsset;
		
		yield return 0;
		string csv = text.text;
		Debug.Log(csv);
		List<SoundData> list = CSVUtil.ToObject<SoundData>(csv);
		
		soundList = new Dictionary<int, SoundData>();
		foreach (SoundData s in list) {
			// Dictionary.Add throws on a repeated bgm_no, so every CSV row needs a unique number.
			soundList.Add(s.bgm_no, s);
		}
	}
	
	/// <summary>
	/// bgmで使用するAudioSource
	/// </summary>
	public AudioSource bgm_audio {
		// Recreates the source at the current BGM volume if it was destroyed, so callers get a
		// live source.
		get {
			if (_bgm_audio == null) {
				_bgm_audio = gameObject.AddComponent<AudioSource>();
				_bgm_audio.volume = bgm_volume;
			}
			return _bgm_audio;
		}
	}
	public AudioSource bgm_audio_i {
		get {
			if (_bgm_audio_i == null) {
				_bgm_audio_i = gameObject.AddComponent<AudioSource>();
				_bgm_audio_i.volume = bgm_volume;
			}
			return _bgm_audio_i;
		}
	}

	/// <summary>
	/// 効果音音量設定
	/// </summary>
	public static void setSeVolume(float vol) {
		se_volume = NGUITools.soundVolume;
		se_volume = vol * se_volume_offset;
		NGUITools.soundVolume = se_volume;
	}

	/// <summary>
	/// ジングル音量設定
	/// </summary>
	public static void setJingleVolume(float vol) {
		jingle_volume = vol * jingle_volume_offset;
	}
	
	/// <summary>
	/// bgm音量設定
	/// </summary>
	public static void setBgmVolume(float vol) {
		// Both BGM sources take the new volume at once; this needs soundUtil to have been set by
		// Awake first.
		bgm_volume = vol * bgm_volume_offset;

		//スクリプトで調整
		soundUtil.bgm_audio.volume = bgm_volume;
		soundUtil.bgm_audio_i.volume = bgm_volume;
	}

	/// <summary>
	/// フェードアウト(BGM停止)
	/// </summary>
	public static void FadeoutBGM(float second)
	{
		soundUtil.Fadeout(second);
	}
	
	private void Fadeout(float second)
	{
		StartCoroutine(coFadeout(second));
	}

	private IEnumerator coFadeout(float second)
	{
		doing_fadeout = true;

		// Seconds become frames at 60 per second, so 0.1 s gives 6 frames; a result of 0 or less
		// becomes 60.
		int frame = (int)(second * 60);
		frame = (0 < frame)?frame:60;
		fade_count = frame;

		while (0 < fade_count) {
			// The multiplication happens before the division, so the result stays a float. With 6
			// frames and volume 0.8 the steps are 0.8, 0.667 … 0.133, and the loop exits before
			// reaching 0.
			bgm_audio.volume = bgm_volume * fade_count/frame;
			bgm_audio_i.volume = bgm_volume * fade_count/frame;
			yield return null;
			fade_count--;
		}
		// The volume is restored after stopping, so the next track starts at the full BGM volume.
		StopBGM();

		//スクリプトで調整
		bgm_audio.volume = bgm_volume;
		bgm_audio_i.volume = bgm_volume;

		doing_fadeout = false;
	}

	private void Fadein(float second)
	{
		StartCoroutine(coFadein(second));
	}

	private IEnumerator coFadein(float second)
	{
		int frame = (int)(second * 60);
		frame = (0 < frame)?frame:60;
		// Counts up from 0, so the first frame is silent and the last step is (frame - 1)/frame,
		// before full volume is set below.
		fade_count = 0;

		while (fade_count < frame) {
			bgm_audio.volume = bgm_volume * fade_count/frame;
			bgm_audio_i.volume = bgm_volume * fade_count/frame;
			yield return null;
			// A fade-out started meanwhile takes over the volume, so the fade-in quits without
			// restoring it.
			if (doing_fadeout) yield break;
			fade_count++;
		}

		//スクリプトで調整
		bgm_audio.volume = bgm_volume;
		bgm_audio_i.volume = bgm_volume;
	}

	public static int PlayingBGM
	{
		get { return bgm_no;}
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	public static void PlayBGM(BGM no, bool loop = true) {
		Debug.Log(no);
		isPausing = false;
		// Numbers outside 1..bgmClip.Count fade out the current track instead of playing anything;
		// a number equal to bgm_no is ignored, so a playing track is not restarted.
		if ((int)no > soundUtil.bgmClip.Count) {
			FadeoutBGM(0.1f);
		} else if ((int)no < 1) {
			FadeoutBGM(0.1f);
		} else if (bgm_no != (int)no) {
			soundUtil.playBGM(no, loop);
		}
	}

	void playBGM(BGM no, bool loop = true) {
		StartCoroutine(coPlayBGM((int)no, loop));
	}

	IEnumerator coPlayBGM(int no, bool loop) {
		// Starts a short fade-out unless one is already running, then waits for doing_fadeout to
		// clear, so the fade's StopBGM and volume ramp cannot silence the new clip.
		if (!doing_fadeout) {
			FadeoutBGM(0.1f);
		}
		
		yield return null;
		
		while (doing_fadeout) {
			yield return null;
		}

		bgm_no = no;
		// 0のときは停止になるbgmとなることを無視しロードされたBGMは優先的に鳴らす
		if (no <= soundUtil.bgmClip.Count) {
			AudioSource audio_i = soundUtil.bgm_audio_i;
			// The intro clip plays once without looping; the main clip then loops.
			audio_i.clip = soundUtil.bgmClip_I [no - 1];
			if (null != audio_i && null != audio_i.clip) {
				audio_i.enabled = true;
				audio_i.loop = false;
				audio_i.Play ();
				soundUtil.bgm_audio_i.volume = bgm_volume;
			}

			AudioSource audio = soundUtil.bgm_audio;
			audio.clip = soundUtil.bgmClip [no - 1];
			if (null != audio && null != audio.clip) {
				audio.enabled = true;
				audio.loop = true;
				if (null == audio_i.clip) {
					audio.Play ();
				} else {
					// With an intro, the main source starts at a fixed sample offset rather than 0
					// and is delayed by the intro's length, so a 3 s intro starts the loop 3 s
					// later.
					audio.timeSamples = 1152;
					audio.PlayDelayed (audio_i.clip.length);
				}
				soundUtil.bgm_audio.volume = bgm_volume;
			}
		} else {
			// Numbers beyond bgmClip take the CSV-driven path in coPlayResource.
			soundUtil.PlayResource(no,loop);
		}
	}

	private void PlayResource(int no, bool loop) {
		StartCoroutine(coPlayResource(no,loop));
	}
	/// <summary>
	/// BGMを再生
	/// </summary>
	private IEnumerator coPlayResource(int no, bool loop)
	{	
		AudioClip clip = null;
		SoundData soundData;
		
		// Requires soundList to have been built by SoundListLoad; an unknown number leaves
		// soundData null and plays nothing.
		soundList.TryGetValue(no, out soundData);

		if(soundData != null){
			string path = "/Archive/Sound/BGM/" + soundData.bgm_name;
			clip = Util.ResourceLoad<AudioClip>(path);
			yield return 0;

			AudioSource audio = soundUtil.bgm_audio;
			if (audio && clip) {
				Debug.Log("Play:" + path);
				audio.clip = clip;
				audio.enabled = true;
				audio.loop = loop;
				audio.Play();
				audio.volume = bgm_volume;
			}
		}
	}

	/// <summary>
	/// BGMの停止
	/// </summary>
	public static void StopBGM()
	{
		isPausing = false;
		AudioSource audio = soundUtil.bgm_audio;
		if (audio) {
			audio.enabled = true;
			audio.Stop();
			bgm_no = -1;
		}
		audio = soundUtil.bgm_audio_i;
		if (audio) {
			audio.enabled = true;
			audio.Stop();
		}
	}
	
	/// <summary>
	/// BGM停止
	/// </summary>
	public void PauseBGM ()
	{
		StartCoroutine (pauseBGM ());
	}
	
	public IEnumerator pauseBGM ()
	{
		// Nothing happens if the main source is not playing. Otherwise the volume drops to 0 one
		// frame before both sources pause, and isPausing is set only when the main source exists.
		if (isPlaying ()) {
			AudioSource audio = soundUtil.bgm_audio;
			AudioSource audio_i = soundUtil.bgm_audio_i;
				
			if (audio) {
				audio.volume = 0;
			}
			if (audio_i) {
				audio_i.volume = 0;
			}
			yield return null;
			if (audio) {
				audio.Pause ();
				isPausing = true;
			}
			if (audio_i) {
				audio_i.Pause ();
			}
		}
	}
	
	/// <summary>
	/// BGM再開
	/// </summary>
	public void ResumeBGM ()
	{
		StartCoroutine (resumeBGM ());
	}
	
	public IEnumerator resumeBGM ()
	{
		if (isPausing) {
			// If another track started while this one was paused, the paused track is left alone,
			// and isPausing is still cleared below.
			bool _is_another_bgm_playing = isPlaying ();

			if (!_is_another_bgm_playing) {
				AudioSource audio = soundUtil.bgm_audio;
				AudioSource audio_i = soundUtil.bgm_audio_i;
				
				if (audio) {
					audio.volume = 0;
				}
				if (audio_i) {
					audio_i.volume = 0;
				}
				yield return null;
				if (audio) {
					audio.Play ();
				}
				if (audio_i) {
					audio_i.UnPause ();
				}
				// The volume ramps back up from 0 over 0.5 s, which is 30 frames.
				Fadein (0.5f);
			}
		}
		isPausing = false;
	}
	
	/// <summary>
	/// Pauses only the main source, without checking whether it is playing.
	/// </summary>
	public IEnumerator _PauseBGM ()
	{
		AudioSource audio = soundUtil.bgm_audio;
		if (audio) {
			audio.volume = 0;
			yield return null;
			audio.Pause ();
			isPausing = true;
		}
	}

	public IEnumerator _ResumeBGM ()
	{
		AudioSource audio = soundUtil.bgm_audio;
		if (audio) {
			audio.volume = 0;
			yield return null;
			audio.Play ();
		}
		Fadein (0.5f);
	}
	
	/// <summary>
	/// BGM再生中か確認
	/// </summary>
	public static bool isPlaying()
	{
		// Only the main source is checked, not the intro source.
		AudioSource audio = soundUtil.bgm_audio;
		if (audio) {
			return audio.isPlaying;
		}
		return false;
	}

	/// <summary>
	/// BGM再生中BGM番号を返す
	/// </summary>
	public static int getPlayingBgmNo()
	{
		// Returns -1 whenever the main source is silent, even if bgm_no still holds a number.
		if (isPlaying()) {
			return bgm_no;
		}
		return -1;
	}

	/// <summary>
	/// SEを再生
	/// </summary>
	private AudioSource PlaySe(AudioClip clip, bool loop = false)
	{
		// 鳴らすだけ
		AudioSource audio = gameObject.AddComponent<AudioSource>();

		// Each call adds its own component, so overlapping effects do not cut each other off.
		audio.clip = clip;
		audio.enabled = true;
		audio.loop = loop;
		audio.volume = se_volume;
		audio.Play();

		// ループでないなら再生完了でコンポーネント削除
		if (!loop) {
			// Looping sources are kept alive; the caller must pass the returned source to StopSe
			// to end them.
			StartCoroutine(coPlaySe(audio, clip));
		}

		return audio;
	}

	/// <summary>
	/// SEを再生
	/// (コルーチン)
	/// </summary>
	private IEnumerator coPlaySe(AudioSource audio, AudioClip clip)
	{
		// Waits one frame before polling isPlaying, then destroys the component once playback
		// ends; if StopSe destroyed it first, Unity's null check skips that step.
		yield return 0;
		
		while (null != audio && audio.isPlaying) {
			yield return true;
		}
		
		if (null != audio) {
			GameObject.Destroy(audio);
		}
	}

	/// <summary>
	/// 再生中のSEを停止する
	/// </summary>
	public void StopSe(AudioSource audio)
	{
		if (null != audio) {
			audio.Stop();
			GameObject.Destroy(audio);
		}
	}

	/// <summary>
	/// SE再生
	/// </summary>
	public AudioSource PlaySe(SE no, bool loop = false) {
		return PlaySe((int)no, loop);
	}

	/// <summary>
	/// SE再生
	/// </summary>
	public AudioSource PlaySe(int no, bool loop = false) {
		Debug.Log("PlaySe:" + no);
		AudioClip clip = null;
		AudioSource audio = null;
		// Valid numbers run from 1 to seList.Length, so se003 plays seList[2]; an empty clip slot
		// also yields null.
		if (no < 1 || seList.Length < no) {
			return null;
		}
		clip = seList[no - 1];
		if (clip != null) {
			audio = PlaySe(clip, loop);
		}
		return audio;
	}

	/// <summary>
	/// ジングル再生
	/// </summary>
	public AudioSource PlayJingle(JINGLE no, bool loop = false) {
		Debug.Log("PlayJingle:" + no);
		AudioClip clip = null;
		AudioSource audio = null;
		if ((int)no < 1 || jingleList.Length < (int)no) {
			return null;
		}
		clip = jingleList[(int)no - 1];
		if (clip != null) {
			audio = PlayJingle(no, clip, loop);
		}

		// The entry is added even when no source was created, with audio left null.
		PlayingJingle p = new PlayingJingle();
		p.no = no;
		p.audio = audio;
		playingJingles.Add(p);

		return audio;
	}

	private AudioSource PlayJingle(JINGLE no, AudioClip clip, bool loop = false)
	{
		// 鳴らすだけ
		AudioSource audio = gameObject.AddComponent<AudioSource>();
		
		audio.clip = clip;
		audio.enabled = true;
		audio.loop = loop;
		audio.volume = jingle_volume;
		audio.Play();
		
		// ループでないなら再生完了でコンポーネント削除
		if (!loop) {
			StartCoroutine(coPlayJingle(no, audio));
		}
		
		return audio;
	}

	/// <summary>
	/// ジングル再生中
	/// (コルーチン)
	/// </summary>
	private IEnumerator coPlayJingle(JINGLE no, AudioSource audio)
	{
		// BGM is paused while the jingle plays and resumed after it ends or fades out.
		PauseBGM();
		yield return 0;
		
		// Find returns the first entry with this number.
		PlayingJingle pj = playingJingles.Find(e => e.no == no);
		while (audio.isPlaying) {
			// Once FadeoutJingle has set a fade, the volume steps down each frame; 30 frames give
			// 1, 29/30 … 1/30, and the clip stops when the count reaches 0.
			if (pj != null && 0 < pj.fade_count) {
				audio.volume = jingle_volume * pj.fade_count/(pj.fade_frame);
				pj.fade_count--;
				if (0 >= pj.fade_count) {
					audio.Stop();
					break;
				}
			}
			yield return true;
		}

		// Resumes only if pauseBGM set isPausing and no other track has started meanwhile.
		ResumeBGM();
		
		if (pj != null) {
			playingJingles.Remove(pj);
		}
		// The component is destroyed here, so the source that PlayJingle returned is unusable
		// afterwards.
		GameObject.Destroy(audio);
	}

	/// <summary>
	/// 再生中のジングルをフェードアウトして停止
	/// </summary>
	public void FadeoutJingle(JINGLE no, float second)
	{
		PlayingJingle pj = playingJingles.Find(e => e.no == no);
		if (pj != null) {
			// Uses the same 60-per-second conversion as the BGM fades, and the jingle's coroutine
			// applies it on its next frame. It has no effect on a looping jingle, which has no
			// coroutine.
			pj.fade_frame = (int)(second * 60);
			pj.fade_frame = (0 < pj.fade_frame)?pj.fade_frame:60;
			pj.fade_count = pj.fade_frame;
		}
	}

	public IEnumerator LoadBgmData(){
		is_load_error = false;

		// Loads one track at a time; the first error sets is_load_error and stops the loop,
		// leaving the later slots as placeholders.
		for (int i = 1; i < BgmDataLoaderManager.bgm_name.Length; i++) {
			yield return StartCoroutine (BgmDataLoaderManager.Instance.Load (i + 1));
			if (BgmDataLoaderManager.Instance.IsError (i + 1)) {
				is_load_error = true;
				yield break;
			}
			AudioClip ac = BgmDataLoaderManager.Instance.GetObject (i + 1) as AudioClip;
			// Slot i gets loader entry i + 1, so i = 2 stores entry 3 in bgmClip[2], which
			// PlayBGM(3) plays as bgmClip[3 - 1].
			bgmClip [i] = ac;
			AudioClip ac_i = BgmDataLoaderManager.Instance.GetIntroObject (i + 1) as AudioClip;
			bgmClip_I [i] = ac_i;
		}

		yield return null;
	}

	public void UnLoadBgmData(){
		// Unloads the same entries LoadBgmData requested, 2 through bgm_name.Length.
		for (int i = 1; i < BgmDataLoaderManager.bgm_name.Length; i++) {
			BgmDataLoaderManager.Instance.UnloadAB (i + 1);
		}
	}
    
}
