/*
 * Destroys its object after five seconds, and about half the time first enables every particle
 * object.
 */
using System;
using UnityEngine;

public class Trozo : MonoBehaviour {

    public GameObject[] particles;

	// Use this for initialization
	void Start () {
        Destroy(gameObject, 5);
        if(UnityEngine.Random.value < 0.5f)
            foreach (var item in particles)
                item.SetActive(true);
	}
}
