/*
 * Copies lootPrefab at a fallen enemy's position with zero rotation and parents the copy under
 * lootHolder; callers reach it through the static instance set in Awake.
 */
using UnityEngine;

/// <summary>
/// Drops loot where enemies fall.
/// </summary>
public class LootManager : MonoBehaviour {

	public static LootManager instance;
	public GameObject lootPrefab;
	public GameObject lootHolder;

	void Awake () {
		instance = this;
	}

	public void SpawnLootForEnemy(Vector3 position, string enemyType, string enemyName, int enemyLevel) {
		GameObject loot = Instantiate(lootPrefab, position, Quaternion.Euler(0, 0, 0));
		loot.transform.SetParent(lootHolder.transform);
	}
}
