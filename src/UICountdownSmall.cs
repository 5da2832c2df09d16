/*
 * Shows the seconds left throughout a slide, rounded up and tinted by the fraction the same way as
 * the large countdown, and clears itself otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICountdownSmall : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {


		GetComponent<Text>().text = "";

		if (transform.Find("/Ego").gameObject.GetComponent<EgoMode>().mode == "slide") {
			if (transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().sliding) {

				
				int i = (int)transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().countdown;
				float f = transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().countdown - i;
				// The value is rounded up for display, so 0.2 seconds left shows "1".
				GetComponent<Text>().text = "" + (i + 1);
				Color c = GetComponent<Text>().color;
				c.r = 0.8f + (f)*0.1f;
				GetComponent<Text>().color = c;
			
			} else {
				GetComponent<Text>().text = "";
					
			}
		} // if mode is slide
		
		
	}
}
