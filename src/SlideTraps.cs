using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The slide's time in seconds, and its paddles: a copy of the paddle prefab at each place, a fraction of
/// the slide's length.
/// </summary>
public class SlideTraps : MonoBehaviour {

	public float time;
	public GameObject paddle;
	public float[] paddlePlaces;
	private List<GameObject> paddles = new List<GameObject>();

	// Removes the paddles placed before and places fresh ones, under the slide.
	public void ResetTraps() {
		foreach (GameObject p in paddles) {
			Destroy(p);
		}
		paddles.Clear();
		foreach (float place in paddlePlaces) {
			GameObject p = Instantiate(paddle);
			p.transform.parent = transform.parent;
			p.transform.localPosition = GetComponent<MeshSplinesAndExtrusion>().GetPositionReal(place);
			p.SetActive(true);
			paddles.Add(p);
		}
	}
}
