using UnityEngine;

/// <summary>
/// On the tyre's collider: hands its triggers to the parent's TireControl.
/// </summary>
public class ChildTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider col) {
		transform.parent.GetComponent<TireControl>().ChildTriggerEnter(col);
	}

	void OnTriggerExit(Collider col) {
		transform.parent.GetComponent<TireControl>().ChildTriggerExit(col);
	}
}
