using UnityEngine;

/// <summary>
/// Shows one area, "Area a", and hides the others.
/// </summary>
public class AreasControl : MonoBehaviour {

	public void SetArea(int a) {
		foreach (Transform area in transform) {
			area.gameObject.SetActive(area.name == "Area " + a);
		}
	}
}
