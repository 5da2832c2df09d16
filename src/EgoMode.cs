using UnityEngine;

/// <summary>
/// The player's mode: "slide" puts the tyre on a slide, "walk" takes it off again.
/// </summary>
public class EgoMode : MonoBehaviour {

	public string mode = "walk";

	public void ChangeMode(string mode, GameObject slide) {
		this.mode = mode;
		TireControl tireControl = transform.Find("/Ego/TirePoint").GetComponent<TireControl>();
		if (mode == "slide") {
			tireControl.StartSlide(slide);
		} else if (mode == "walk") {
			// The reverse of what TireControl.StartSlide set.
			tireControl.sliding = false;
			GetComponent<Animator>().SetBool("Slide", false);
			GetComponent<Rigidbody>().isKinematic = false;
			GetComponent<CapsuleCollider>().enabled = true;
		}
	}
}
