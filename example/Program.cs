// The start: builds the game's one scene and runs the player loop for a few seconds of frames, as
// Unity would. The game's own Debug.Log lines are the output; it presses no buttons.
using UnityEngine;

public static class Program {

	public static void Main () {
		GameScene scene = new GameScene ();
		scene.Run (5);
		Debug.Log ("Trees swaying: " + scene.trees.FindAll (tree => tree.GetComponent<Animation> ().isPlaying).Count + " of " + scene.trees.Count + ", turret volume at the player's distance: " + scene.turret.source.volume);
	}
}
