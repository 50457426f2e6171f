/*
 * Sets the turret sound's volume each frame from its 2D distance to the player, and silences it
 * from 30 units away.
 */
using UnityEngine;

public class TurretScript : MonoBehaviour {

	public AudioSource source;
	public GameObject playerHolder;

	// Update is called once per frame
	void Update () {
		float distance = Vector2.Distance (source.gameObject.transform.position, playerHolder.transform.position);
		float maxDist = 10;
		float thisVol = 0;
		if (distance < 30) {
			// Example: at 5 units, 5 / 10 = 0.5, so the volume is 0.2 − 0.1 = 0.1.
			float distPercentage = distance / maxDist;
			thisVol =  0.2f - (0.2f * distPercentage);
		} else {
			thisVol = 0;
		}
		source.volume = thisVol;
	}
}
