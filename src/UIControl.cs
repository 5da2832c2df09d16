/*
 * Each frame, switches the UI panels on and off according to the game manager's mode string. In
 * game mode it also fills the end panel with seconds left and star icons once the tyre has
 * finished. The flash overlay is fully opaque when it appears and fades out over later physics
 * steps; mode values other than the four tested leave panels as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour {
	
	private GameManager gameManager;
	private string modeLastTime = "";

	void Start () {
		gameManager = transform.Find("/GameManager").GetComponent<GameManager>();

	}

	void Update () {
		// Reset each frame, so the End panel is hidden unless this frame finds a finished run in
		// game mode.
		bool End = false;
		if (gameManager.mode == "start") {
			transform.Find("Flash").gameObject.SetActive(false);
			transform.Find("Missions").gameObject.SetActive(false);
			transform.Find("End").gameObject.SetActive(false);
			transform.Find("Countdown").gameObject.SetActive(false);
			transform.Find("CountdownSmall").gameObject.SetActive(false);
			transform.Find("Pause").gameObject.SetActive(false);
			transform.Find("Start").gameObject.SetActive(true);
		}
		if (gameManager.mode == "game") {
			
			transform.Find("Missions").gameObject.SetActive(false);
			transform.Find("Countdown").gameObject.SetActive(true);
			transform.Find("CountdownSmall").gameObject.SetActive(true);
			transform.Find("Pause").gameObject.SetActive(false);


			// The flash is shown at full alpha whenever it is found inactive in game mode, for
			// example after returning from the start or missions screens.
			if (	! transform.Find("Flash").gameObject.activeSelf) {
				transform.Find("Flash").gameObject.SetActive(true);
				
				Color c = transform.Find("Flash").gameObject.GetComponent<Image>().color;
				c.a = 1;
				transform.Find("Flash").gameObject.GetComponent<Image>().color = c;
			}
			if (! transform.Find("/Ego/TirePoint").GetComponent<TireControl>().sliding && transform.Find("/Ego/TirePoint").GetComponent<TireControl>().endReason == "finished") {
				End = true;
				transform.Find("End/AddInfo").gameObject.GetComponent<Text>().text = "" + 
					(0 + (int)(transform.Find("/Ego/TirePoint").GetComponent<TireControl>().countdown + 1)) 
					+ " seconds left.";
				// Star1 is always shown and Star2 and Star3 are added by count, so a result of 2
				// shows two stars.
				int currentStars = gameManager.HowManyStars(gameManager.slideNumber, (int)transform.Find("/Ego/TirePoint").GetComponent<TireControl>().countdown+1);
				transform.Find("End/Star1").gameObject.SetActive(true);
				transform.Find("End/Star2").gameObject.SetActive(false);
				transform.Find("End/Star3").gameObject.SetActive(false);
				if (currentStars >= 2)
					transform.Find("End/Star2").gameObject.SetActive(true);
				if (currentStars == 3)
					transform.Find("End/Star3").gameObject.SetActive(true);
				
			}
		}
		if (gameManager.mode == "missions") {
			transform.Find("Start").gameObject.SetActive(false);
			transform.Find("Missions").gameObject.SetActive(true);
			transform.Find("Countdown").gameObject.SetActive(false);
			transform.Find("Flash").gameObject.SetActive(false);
			transform.Find("Pause").gameObject.SetActive(false);
		}
		
		if (gameManager.mode == "pause") {
			transform.Find("Start").gameObject.SetActive(false);
			transform.Find("Missions").gameObject.SetActive(false);
			transform.Find("Countdown").gameObject.SetActive(false);
			transform.Find("Pause").gameObject.SetActive(true);
		}


		transform.Find("End").gameObject.SetActive(End);
		


	} // Update


	void FixedUpdate() {

		if (transform.Find("Flash").gameObject.activeSelf) {
			if (transform.Find("Flash").gameObject.GetComponent<Image>().color.a > 0) {
				Color c = transform.Find("Flash").gameObject.GetComponent<Image>().color;
				// Alpha falls by 0.05 per physics step, so the flash goes from opaque to clear in
				// 20 steps; the object stays active afterwards.
				c.a = c.a - 0.05f;
				transform.Find("Flash").gameObject.GetComponent<Image>().color = c;
			}
		}

	}

}
