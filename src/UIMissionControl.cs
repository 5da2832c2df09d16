/*
 * Builds the level select as pages of five buttons by cloning "MissionBlock 0" once per extra page
 * and numbering each button's label. It then shows one page at a time, with the left and right
 * arrows hidden at the ends. The button scripts derive their slide index from these labels, so the
 * numbering here decides which slide each button starts.
 */
using UnityEngine;

public class UIMissionControl : MonoBehaviour {

	private GameManager gameManager;
	private int activatedMissionBlock = -1;

	// Use this for initialization
	void Start () {
		gameManager = transform.Find("/GameManager").GetComponent<GameManager>();

		for (int i = 0; i < amountOfMissionBlocks(); i++) {
			GameObject Page;

			if (i > 0) {
				// Every page after the first is a copy of page 0, re-parented and reset to the
				// origin and unit scale so it lines up with the original.
				Page = Instantiate(transform.Find("MissionBlocks/MissionBlock 0").gameObject) as GameObject;
				Page.transform.parent = transform.FindChild("MissionBlocks");
				Page.name = "MissionBlock " + i;
				Page.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
				Page.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
			} else {
				Page = transform.Find("MissionBlocks/MissionBlock 0").gameObject;
			}
			for (int j = 0; j < 5; j++) {
				// Labels run on across pages: page 2, button 3 is labelled 14.
				Page.transform.FindChild("" + j).Find("Number").gameObject.GetComponent<UnityEngine.UI.Text>().text = "" + (i*5+j+1);
			}
		}
		// activatedMissionBlock starts at -1, so this first forward step shows page 0.
		Browse(true);
	}
	
	// Update is called once per frame
	void Update () {

	}

	public int amountOfMissionBlocks() {
		// Rounded up: 12 slides → 3 blocks, 10 slides → 2 blocks.
		return (gameManager.HowManySlidesDoesTheGameHave()+4)/5;
	}

	/// <summary>
	/// true moves forward and false moves back; both stop at the first and last page.
	/// </summary>
	public void Browse(bool direction) {
		if (direction) {
			if (activatedMissionBlock + 1 < amountOfMissionBlocks()) {
				activatedMissionBlock++;
			}
		} else {
			if (activatedMissionBlock > 0) {
				activatedMissionBlock--;
			}

		}

		if (activatedMissionBlock == 0)
			transform.Find("ArrowL").gameObject.SetActive (false);
		else
			transform.Find("ArrowL").gameObject.SetActive (true);

		if (activatedMissionBlock == amountOfMissionBlocks()-1)
			transform.Find("ArrowR").gameObject.SetActive (false);
		else
			transform.Find("ArrowR").gameObject.SetActive (true);

		// Only the active page is shown, and every other child of MissionBlocks is hidden.
		for (int i = 0; i < transform.Find("MissionBlocks").childCount; i++) {
			transform.Find("MissionBlocks").GetChild(i).gameObject.SetActive(false);
			if (i == activatedMissionBlock) {
				transform.Find("MissionBlocks").GetChild(i).gameObject.SetActive(true);
			}

		}

	}

	private void UpdateScreen() {
		for (int i = 0; i < gameManager.HowManySlidesDoesTheGameHave()/5+1; i++) {
			for (int j = 0; j < 5; j++) {
				int l = i*5+j;



			}
		}
	}
		
}
