/*
 * Drives the game's top-level flow through the string field mode, which moves between "start",
 * "missions", "game" and "pause" as menu buttons, the pause canvas and the Escape key call in.
 * Starting a slide maps its global number onto an area and a local index, then finds the scene
 * objects by absolute paths under /Areas and /Ego, so those names must match the hierarchy. Player
 * progress in datapool is loaded once in Start and written by Save through binary serialization.
 * Interstitial ads are throttled by time, and development builds draw a frame-time overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour {
	private float deltaTime;
	private float updated, msec, fps;
	public string mode;
	public bool development, isPaused;
	/// <summary>
	/// Starts with a slash because it is appended directly to Application.persistentDataPath.
	/// </summary>
	string path = "/Waterslide2.dat";
	public int slideNumber, areaNumber;
	/// <summary>
	/// Set by StartSlide and reused by the "restart" pause action, so a slide must have been
	/// started before a restart.
	/// </summary>
	private GameObject slide;
	public PlayerData datapool;
	/// <summary>
	/// Seconds of Time.time; Start sets the first value, so no ad shows in the first 60 seconds.
	/// </summary>
	private float timeLastAdShown, adHowOften = 60f;
	
	void Start () {
		
		// Load PlayerData if it exists
		if(Debug.isDebugBuild) {
			development = true;
		}

		Load();

		mode = "start";
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		this.timeLastAdShown = Time.time;

	}
	
	void OnGUI() {
		
		if (development) {
			int w = Screen.width, h = Screen.height;
			
			GUIStyle style = new GUIStyle();
			
			Rect rect = new Rect(0, 0, w, h * 2 / 100);
			style.alignment = TextAnchor.UpperLeft;
			style.fontSize = h * 4 / 100;
			style.normal.textColor = new Color (1.0f, 0.3f, 0.0f, 1.0f);
			
			// Counts elapsed milliseconds so the displayed numbers refresh about once a second
			// instead of every GUI call.
			updated += deltaTime * 1000;
			if (updated > 1000) {
				updated = 0;
				msec = deltaTime * 1000.0f;
				fps = 1.0f / deltaTime;
			}
			
			string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
			GUI.Label(rect, text, style);

			GUI.Box (new Rect (10,120,500,20), Application.persistentDataPath + path);
		}

	}
	
	// Update is called once per frame
	void Update () {
		// Leaves deltaTime equal to the last frame's Time.deltaTime.
		deltaTime += (Time.deltaTime - deltaTime);
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Pausing is allowed only while the tire is sliding, and timeScale 0 freezes scaled
			// time until PauseInput restores it.
			if (mode == "game" && transform.Find("/Ego/TirePoint").gameObject.GetComponent<TireControl>().sliding) {
				// Game mode, pause game
				mode = "pause";
				Time.timeScale = 0f;
			}
			if (mode == "missions") {
				// Missions mode (level selection), go back to menu
				mode = "start";
			}

		}
	}
	
	// Inputs from the PauseCanvas
	public void PauseInput(string s) {
		// Every pause action resumes time first, whichever branch follows.
		Time.timeScale = 1f;
		Analytics.CustomEvent("PauseInput", new Dictionary<string, object>{
			{"action", s},
			{"slideNumberStr", "S " + this.slideNumber}
		});
		if (s == "abort") {
			// Go to missions screen
			mode = "missions";
			transform.Find("/Ego").GetComponent<EgoMode>().ChangeMode("walk", null);
			// Moves the player back to a fixed point in area 0 after switching to walking.
			transform.Find("/Ego").transform.position = new Vector3(0, 5, 0);
			transform.Find("/Areas").gameObject.GetComponent<AreasControl> ().SetArea (0);
		} else if (s == "restart") {
			// Start the level again
			mode = "game";
			transform.Find("/Ego").GetComponent<EgoMode>().ChangeMode("slide", slide);
		} else if (s == "continue") {
			// Continue the level
			mode = "game";
		}
	}
	
	// Shows main menu
	public void ShowMenu() {
		mode = "start";
		Debug.Log("ShowMenu");
	}
	
	// Shows missions/level select menu
	public void ShowMissions() {
		mode = "missions";
		Debug.Log("ShowMissions");
	}
	
	// Starts a slide from level select
	public void StartSlide(int number) {
		Time.timeScale = 1f;
		slideNumber = number;
		mode = "game";

		areaNumber = InWhichAreaIsTheSlide (number);
		transform.Find("/Areas").gameObject.GetComponent<AreasControl> ().SetArea (areaNumber);

		// Objects are named "RealSlide " plus the slide's index inside its area, not its global
		// number.
		slide = transform.Find ("/Areas/Area " + areaNumber + "/Slides/RealSlide " + GlobalIntoLocalSlideNumber(number)).gameObject;
		slide.transform.Find ("GeneratedSlide").GetComponent<SlideTraps> ().ResetTraps ();
		transform.Find("/Ego").GetComponent<EgoMode>().ChangeMode("slide", slide);
	}
	
	// Save/load
	public void Save() {
		BinaryFormatter bf = new BinaryFormatter();
		// Written to a temporary file first, so a failed write leaves the last save whole.
		FileStream file = File.Create(Application.persistentDataPath + path + ".tmp");
		try {
			bf.Serialize(file, datapool);
		} finally {
			file.Close();
		}
		// The overwrite flag replaces the previous save in one step.
		File.Move(Application.persistentDataPath + path + ".tmp", Application.persistentDataPath + path, true);
		Debug.Log("Game saved.");
	}
	
	public void Load() {
		if (File.Exists(Application.persistentDataPath + path)) {
			Debug.Log("Data file loaded.");
		
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(Application.persistentDataPath + path, FileMode.Open);
			try {
				datapool = (PlayerData)bf.Deserialize(file);
			} catch (System.Exception e) {
				// A corrupt or incompatible save file starts new PlayerData.
				Debug.Log("Data file unreadable: " + e.Message);
				datapool = new PlayerData();
			} finally {
				file.Close();
			}

			// Old saves held 5 slide records; they are widened to 1000 with stars copied, and
			// other fields of those records start from new IOslide values.
			if (datapool.slides.Length == 5) {
				Debug.Log ("Amount of IOslides increased.");
				// Amount of IOslides has been increased from 5 to 1000, so do the update
				IOslide[] x = new IOslide[1000];
				for (int i = 0; i < 1000; i++) {
					x[i] = new IOslide();
				}
				for (int i = 0; i < 5; i++) {
					x[i].stars = datapool.slides[i].stars;
				}
				datapool.slides = x;
			}

		} else {
			Debug.Log("New PlayerData");
			datapool = new PlayerData();
		}
	}



	public int HowManySlidesDoesTheGameHave() {
		int k = 0;
		for (int i = 0; i < HowManyAreas (); i++) {
			k += HowManySlidesDoesTheAreaHave (i);
		}
		return k;
	}

	public int HowManySlidesDoesTheAreaHave() {
		return HowManySlidesDoesTheAreaHave (areaNumber);
	}

	// Input: area's number Output: number of slides in the area
	public int HowManySlidesDoesTheAreaHave(int a) {
		return transform.Find ("/Areas/Area " + a + "/Slides").childCount;
	}

	// All areas that are going to be in the Areas-gameobject
	public int HowManyAreas() {
		return transform.Find("/Areas").childCount;
	}

	public int InWhichAreaIsTheSlide(int s) {
		int k = 0;
		// i is the global index of area k's first slide; the loop steps past each area that ends
		// at or before s. With areas of 10 and 8 slides and s = 12: 0+10 <= 12 moves to i = 10, k
		// = 1; 10+8 <= 12 fails, so area 1. s must be below HowManySlidesDoesTheGameHave().
		for (int i = 0; (i + HowManySlidesDoesTheAreaHave (k)) <= s; i += HowManySlidesDoesTheAreaHave (k), k++) {
		}

		return k;
	}

	public int GlobalIntoLocalSlideNumber(int n) {
		int areaIndex = InWhichAreaIsTheSlide (n);
		int temporaryNumber = 0;
		for (int i = 0; i < areaIndex; i++) {
			temporaryNumber += HowManySlidesDoesTheAreaHave (i);
		}
		// Subtracts the slides of all earlier areas: with areas of 10 and 8, global 12 gives local
		// 2, counting from zero.
		return n - temporaryNumber;
	}
	
	/// <summary>
	/// n is a slide index and s a score; each slide has its own thresholds for 3 and 2 stars, e.g.
	/// n = 3, s = 14 gives 2. A lower score or any n above 8 gives 1.
	/// </summary>
	public int HowManyStars(int n, int s) {
		if (n == 0) {
			if (s >= 8) {
				return 3;
			} else if (s >= 3) {
				return 2;
			}

		} else if (n == 1) {
			if (s >= 13) {
				return 3;
			} else if (s >= 7) {
				return 2;
			}
			
		} else if (n == 2) {
			if (s >= 9) {
				return 3;
			} else if (s >= 4) {
				return 2;
			}
			
		} else if (n == 3) {
			if (s >= 18) {
				return 3;
			} else if (s >= 12) {
				return 2;
			}
			
		} else if (n == 4) {
			if (s >= 15) {
				return 3;
			} else if (s >= 10) {
				return 2;
			}
			
		} else if (n == 5) {
			if (s >= 12) {
				return 3;
			} else if (s >= 5) {
				return 2;
			}
			
		} else if (n == 6) {
			if (s >= 13) {
				return 3;
			} else if (s >= 6) {
				return 2;
			}
			
		} else if (n == 7) {
			if (s >= 6) {
				return 3;
			} else if (s >= 3) {
				return 2;
			}
			
		} else if (n == 8) {
			if (s >= 15) {
				return 3;
			} else if (s >= 8) {
				return 2;
			}
		}
		
		return 1;
	}

	public void TryInterAd() {
		// With an ad at 100 s, calls at 150 s do nothing and one at 160 s shows. Time.time does
		// not advance while timeScale is 0.
		if (this.timeLastAdShown + adHowOften <= Time.time) {
			this.timeLastAdShown = Time.time;
			Debug.Log("Ad shown");

			Analytics.CustomEvent("InterAdShown", new Dictionary<string, object>{
				{"slideNumberStr", "S " + this.slideNumber}
			});

			ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
		}
	}
}
