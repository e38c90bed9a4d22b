/*
 * Static entry points route through the EL_Singleton instance to play background music and sound
 * effects. Background music is loaded from Resources by enum name, and the previous clip is
 * unloaded first so only one stays loaded. One-shot effects are picked from SEList by SEClips
 * value and dropped when the same effect repeats too soon. Looping effects use the separate
 * LoopSEPlayer. The static flags set by SetAudioConfig gate PlayBGM, PlaySE and PlayLoopSE, but
 * not stopping or ResumeBGM.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundController : EL_Singleton<SoundController> {
	public AudioSource BGMPlayer, LoopSEPlayer;
	public AudioClip BGMClip;
	public List<AudioClip> SEList = new List<AudioClip>();
	public List<string> BGMList = new List<string>();
	public float SEPlayDeltaTime = 0.5f;
	/// <summary>
	/// Time.time of the last one-shot effect that passed the throttle; together with previousSE it
	/// decides whether a repeat is dropped.
	/// </summary>
	private static float mLastPlayedTime;
	public static bool sIsSEEnabled = true;
	public static bool sIsBGMEnabled = true;
	private static SEClips previousSE;
	/// <summary>
	/// Time.time of the last vibration; Vibe ignores calls within 0.3 seconds of it.
	/// </summary>
	public static float mVibeTime;
	// Use this for initialization
	protected override void Initialize() {
	}
	void Start() {
		audio.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
	}

	public static void SetAudioConfig( bool iSEEnabled, bool iBGMEnabled ) {
		sIsSEEnabled = iSEEnabled;
		sIsBGMEnabled = iBGMEnabled;
	}

	public static void Vibe() {
		// Example: after a vibration at 1.0 s, a call at 1.2 s does nothing and a call at 1.31 s
		// vibrates and moves mVibeTime to 1.31.
		if ( Time.time - mVibeTime > 0.3f ) {
			Handheld.Vibrate();
			mVibeTime = Time.time;
		}
	}
	public static void PlayBGM( BGMClips clipIndex ) {
		if ( !sIsBGMEnabled ) return;
		
		// The player is stopped before its current clip is unloaded, so the released asset is not
		// left playing.
		EL_Singleton<SoundController>.GetInstance().BGMPlayer.Stop();
		if ( EL_Singleton<SoundController>.GetInstance().BGMClip != null ) {
			Resources.UnloadAsset( EL_Singleton<SoundController>.GetInstance().BGMClip );
		}

		// The path is "BGM/" plus the BGMClips member name, so each member must match an asset
		// name under Resources/BGM.
		EL_Singleton<SoundController>.GetInstance().BGMClip = (AudioClip)Resources.Load( "BGM/" + clipIndex.ToString() );
		EL_Singleton<SoundController>.GetInstance().BGMPlayer.clip = EL_Singleton<SoundController>.GetInstance().BGMClip;
		EL_Singleton<SoundController>.GetInstance().BGMPlayer.Play();
	}
	public static void StopBGM() {
		EL_Singleton<SoundController>.GetInstance().BGMPlayer.Stop();
	}
	public static void PlaySE( SEClips index ) {
		if ( !sIsSEEnabled ) return;
		// Only a repeat of the same effect is throttled; a different effect plays at once. With
		// SEPlayDeltaTime 0.5, the same effect at 2.0 s and 2.3 s plays once, and again at 2.6 s.
		// Dropped calls leave mLastPlayedTime alone, so the window counts from the last effect
		// that played.
		if ( previousSE == index && Time.time - mLastPlayedTime < EL_Singleton<SoundController>.GetInstance().SEPlayDeltaTime ) return;

		// The pitch is reset because the two-argument overload changes pitch on this same audio
		// source.
		EL_Singleton<SoundController>.GetInstance().audio.pitch = 1f;
		mLastPlayedTime = Time.time;
		previousSE = index;
		// The SEClips value is used directly as the SEList index, so the list order must follow
		// the enum.
		EL_Singleton<SoundController>.GetInstance().audio.PlayOneShot( EL_Singleton<SoundController>.GetInstance().SEList[ (int)index ] );
	}
	public static void PlaySE( SEClips index, float Pitch ) {
		if ( !sIsSEEnabled ) return;
		if ( previousSE == index && Time.time - mLastPlayedTime < EL_Singleton<SoundController>.GetInstance().SEPlayDeltaTime ) return;

		EL_Singleton<SoundController>.GetInstance().audio.pitch = Pitch;
		mLastPlayedTime = Time.time;
		previousSE = index;
	}
	public static void PlayLoopSE( SEClips index ) {
		if ( !sIsSEEnabled ) return;

		// The looping player has no throttle; each call replaces its clip and restarts it at pitch
		// 1.
		EL_Singleton<SoundController>.GetInstance().LoopSEPlayer.pitch = 1f;
		EL_Singleton<SoundController>.GetInstance().LoopSEPlayer.loop = true;
		EL_Singleton<SoundController>.GetInstance().LoopSEPlayer.clip = EL_Singleton<SoundController>.GetInstance().SEList[ (int)index ];
		EL_Singleton<SoundController>.GetInstance().LoopSEPlayer.Play();
	}
	public static void StopLoopSE() {
		EL_Singleton<SoundController>.GetInstance().LoopSEPlayer.Stop();
	}
	public void PauseBgmFromNative( string mode )
	{
		// Null or empty input is ignored; "false" stops the music and any other text calls
		// ResumeBGM, which plays without checking sIsBGMEnabled.
		if ( null != mode && string.Empty != mode )
		{
			if( mode.Equals("false") )
				StopBGM();
			else
				ResumeBGM();
		}
	}

	private static void ResumeBGM() {
		EL_Singleton<SoundController>.GetInstance().BGMPlayer.Play();
	}
}
