/*
 * Plays sound effects through the static instance that Awake sets, so callers must come after
 * Awake has run. Each one-shot effect method loads its clip into the shared soundSource and plays
 * it. Footsteps and the player's minigun use sources of their own, which callers start and stop.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds: each effect plays its clip on the sound source; footsteps and the
/// minigun are loops of their own that start and stop.
/// </summary>
public class AudioManager : MonoBehaviour {

	public static AudioManager instance;
	public AudioSource soundSource;
	public AudioSource footstepsSource;
	public AudioSource playerMinigunSource;
	public AudioClip uiTickClip;
	public AudioClip clickClip;
	public AudioClip errorClip2;
	public AudioClip purchaseClip;
	public AudioClip iapPurchaseClip;
	public AudioClip medKitPickClip;
	public AudioClip grenadePickClip;
	public AudioClip minePickClip;
	public AudioClip keyPickUpClip;
	public AudioClip grenadePinClip;
	public AudioClip targetDummyHitClip;
	public AudioClip enemyDieClip;
	public AudioClip nextTutorialPhaseClip;
	public AudioClip planesAndParachutesClip;
	public AudioClip shotClip;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Swapping the clip on the single shared source means a new effect cuts off whichever effect
	/// was still playing.
	/// </summary>
	void PlaySound(AudioClip clip) {
		soundSource.clip = clip;
		soundSource.Play();
	}

	public void UiTickSound() {
		PlaySound(uiTickClip);
	}

	public void ClickSound() {
		PlaySound(clickClip);
	}

	public void ErrorSound2() {
		PlaySound(errorClip2);
	}

	public void PurchaseSound() {
		PlaySound(purchaseClip);
	}

	public void IapPurchaseSound() {
		PlaySound(iapPurchaseClip);
	}

	public void MedKitPickSound() {
		PlaySound(medKitPickClip);
	}

	public void GrenadePickSound() {
		PlaySound(grenadePickClip);
	}

	public void MinePickSound() {
		PlaySound(minePickClip);
	}

	public void KeyPickUpSound() {
		PlaySound(keyPickUpClip);
	}

	public void GrenadePinSound() {
		PlaySound(grenadePinClip);
	}

	public void TargetDummyHit() {
		PlaySound(targetDummyHitClip);
	}

	public void EnemyDieSound() {
		PlaySound(enemyDieClip);
	}

	public void NextTutorialPhaseSound() {
		PlaySound(nextTutorialPhaseClip);
	}

	public void PlanesAndParachutes() {
		PlaySound(planesAndParachutesClip);
	}

	public void ShotSound() {
		PlaySound(shotClip);
	}

	/// <summary>
	/// footstepsSource plays whatever clip it already holds; true starts it and false stops it.
	/// </summary>
	public void Footsteps(bool on) {
		if (on) {
			footstepsSource.Play();
		} else {
			footstepsSource.Stop();
		}
	}

	public void PlayPlayerMinigun() {
		playerMinigunSource.Play();
	}

	public void StopPlayerMinigun() {
		playerMinigunSource.Stop();
	}
}
