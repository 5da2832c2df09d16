using UnityEngine;

/// <summary>
/// Only caches the GameManager; it does no per-frame work.
/// </summary>
public class UIMissionBlockControl : MonoBehaviour {

	private GameManager gameManager;

	// Use this for initialization
	void Start () {
		gameManager = transform.Find("/GameManager").GetComponent<GameManager>();

	}

	
	// Update is called once per frame
	void Update () {
	}




}
