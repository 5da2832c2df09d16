/*
 * Makes one level button in a page: it reads its own number label to find its slide index, then
 * re-applies lock, stars and visibility every frame. A click starts that slide through the game
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMissionBlockButtonControl : MonoBehaviour {

	private GameManager gameManager;
	private int i;

	// Use this for initialization
	void Start () {
		gameManager = transform.Find("/GameManager").GetComponent<GameManager>();

		transform.gameObject.GetComponent<Button>().onClick.AddListener(() => {
			ButtonHasBeenClicked();
		});
		UpdateIt();



	}
	
	// Update is called once per frame
	void Update () {
		UpdateIt();

	}

	private void ButtonHasBeenClicked() {
		Debug.Log ("Button clicked!");
		gameManager.StartSlide(i);
	}

	private void UpdateIt() {
		
		// The label is set by UIMissionControl and must parse as an integer; "7" gives index 6.
		i = int.Parse(transform.Find("Number").gameObject.GetComponent<Text>().text)-1;

		bool allowAccess = true;

		#region Lock check		
		// A slide unlocks once the one before it has at least one star; index 0 is always open.
		if (i > 0 && gameManager.datapool.slides[i-1].stars == 0)  { // Previous Star Lock
			allowAccess = false;
		}


		if (allowAccess) {
			transform.Find("Number").gameObject.SetActive (true);
			transform.Find("Locked").gameObject.SetActive (false);
			transform.Find("").gameObject.GetComponent<Button>().interactable = true;
			transform.Find("Star1 (1)").gameObject.SetActive (true);
			transform.Find("Star2 (1)").gameObject.SetActive (true);
			transform.Find("Star3 (1)").gameObject.SetActive (true);
		} else {
			transform.Find("Number").gameObject.SetActive (false);
			transform.Find("Locked").gameObject.SetActive (true);
			transform.Find("").gameObject.GetComponent<Button>().interactable = false;
			transform.Find("Star1 (1)").gameObject.SetActive (false);
			transform.Find("Star2 (1)").gameObject.SetActive (false);
			transform.Find("Star3 (1)").gameObject.SetActive (false);
		}
		#endregion
		#region Stars
		transform.Find("Star1").gameObject.SetActive (false);
		transform.Find("Star2").gameObject.SetActive (false);
		transform.Find("Star3").gameObject.SetActive (false);
		// The filled stars match the stored count, so 2 shows Star1 and Star2.
		if (gameManager.datapool.slides[i].stars > 0)
			transform.Find("Star1").gameObject.SetActive (true);
		if (gameManager.datapool.slides[i].stars > 1)
			transform.Find("Star2").gameObject.SetActive (true);
		if (gameManager.datapool.slides[i].stars > 2)
			transform.Find("Star3").gameObject.SetActive (true);
		#endregion
			
		// The last page is padded to five buttons, so buttons past the slide count are hidden and
		// made unclickable.
		if (i >= gameManager.HowManySlidesDoesTheGameHave()) {
			
			GetComponent<Button>().interactable = false;
			GetComponent<Image>().enabled = false;
			transform.Find("Locked").gameObject.SetActive (false);
			transform.Find("Star1 (1)").gameObject.SetActive (false);
			transform.Find("Star2 (1)").gameObject.SetActive (false);
			transform.Find("Star3 (1)").gameObject.SetActive (false);
			transform.Find("Number").gameObject.SetActive (false);
		} else {
			GetComponent<Image>().enabled = true;
		}
	}
}
