/*
 * Shows the large countdown and bonus text during a slide, and "Time up!" with the Continue button
 * and hint once the time runs out. Everything is cleared at the start of each physics step and
 * rebuilt from the tyre's sliding, countdown, bonus and endReason state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICountdown : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}

	void FixedUpdate () {

		GetComponent<Text>().text = "";
		transform.Find("Hint").gameObject.SetActive(false);
		bool isContinueActive = false;


		if (transform.Find("/Ego").gameObject.GetComponent<EgoMode>().mode == "slide") {
			if (transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().sliding) {

				// Below 5 seconds the whole seconds are shown rounded up, and the red tint follows
				// the fraction: 3.7 shows "4" with red 0.87.
				if (transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().countdown < 5) {
					int i = (int)transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().countdown;
					float f = transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().countdown - i;
					GetComponent<Text>().text = "" + (i + 1);
					Color c = GetComponent<Text>().color;
					c.r = 0.8f + (f)*0.1f;
					GetComponent<Text>().color = c;

				} else {
					GetComponent<Text>().text = "";
				}

				// An active coin bundle replaces the countdown with the bonus text at half the
				// font size.
				if (transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().amountOfCoinsCollectedinOneBundle > 0) {
					GetComponent<Text>().fontSize = 100;
					GetComponent<Text>().text = "Bonus: " +
						transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().amountOfCoinsCollectedinOneBundle.ToString() + " Sec."
						;
				} else {
					GetComponent<Text>().fontSize = 200;

				}
			} else {
				if (transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().endReason == "timeup") {
					GetComponent<Text>().text = "Time up!";
					isContinueActive = true;
					transform.Find("Hint").gameObject.SetActive(true);
				}
			}
		} // if mode is slide


		// Continue is shown only in the time-up case set above.
		transform.Find("Continue").gameObject.SetActive(isContinueActive);


	}
}
