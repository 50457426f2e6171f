using UnityEngine;

/// <summary>
/// The in-round quick menu; the tutorial allows it only from its "Heal" phase on.
/// </summary>
public class QuickMenuScript : MonoBehaviour {

	public static bool globalAllowQuickMenu;
}
