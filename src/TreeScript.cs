/*
 * Plays the object's Animation after a random delay of 0.01 to 1.5 seconds, so trees that spawn
 * together start out of step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TreeScript : MonoBehaviour {

	public GameObject treeTop;
	public int treeAreaNumber;

	void Start () {
		StartCoroutine (StartAnimWithDelay ());
	}

	IEnumerator StartAnimWithDelay () {
		yield return new WaitForSeconds (UnityEngine.Random.Range (0.01f, 1.5f));
		gameObject.GetComponent<Animation> ().Play ();
	}
}
