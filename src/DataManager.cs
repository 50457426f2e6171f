using UnityEngine;

/// <summary>
/// Names of the saved statistics.
/// </summary>
public class DataManager : MonoBehaviour {

	// The saved key of the player's lifetime eliminations.
	public static string KillsSFS = "Kills";
}
