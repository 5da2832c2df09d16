// The start: an example host that does the engine's part. It builds the objects that the game's scene would
// hold, with the game's own components, wires the scene's buttons, runs the player loop of the stand-in in
// stubs/ and reads a player's input as typed commands. Art is absent: an Image is a blank.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program holds one scene at a time: Build stores its GameManager's transform, and Command and
/// Find reach objects through it.
/// </summary>
public static class Program {

	// Per slide: the length of its centre line, its sideways swing, its time and where its paddles stand.
	private static readonly float[] lengths = { 80, 100, 120, 90, 110, 130, 150 };
	private static readonly float[] swings = { 0, 3, 4, 2, 5, 3, 4 };
	private static readonly float[] times = { 12, 14, 16, 20, 19, 17, 3 };
	/// <summary>
	/// Two layouts taken in turn: slide s uses paddlePlaces[s % 2], so even slides get one paddle
	/// at the middle and odd slides two, at 0.3 and 0.7 of the length.
	/// </summary>
	private static readonly float[][] paddlePlaces = { new[] { 0.5f }, new[] { 0.3f, 0.7f } };
	/// <summary>
	/// Find only needs a transform to start from; the leading '/' it adds makes the search begin at
	/// the scene's roots.
	/// </summary>
	private static Transform scene;

	public static void Main() {
		Build();
		// The first frame, before the player can act.
		PlayerLoop.RunFrame();
		Console.WriteLine("Commands: run N, click PATH, key escape, tilt X, enter NAME, exit NAME, show");
		// Reads until standard input ends, when ReadLine returns null, so a file of commands piped
		// in plays through and then stops.
		for (string line; (line = Console.ReadLine()) != null; ) {
			Command(line);
		}
	}

	/// <summary>
	/// Roots are made in the order GameManager, Ego, Areas, Canvas, and the player loop visits
	/// roots in creation order. Their components' Start and Update therefore run in this order each
	/// frame.
	/// </summary>
	public static void Build() {
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		scene = gameManager.transform;

		GameObject ego = new GameObject("Ego");
		ego.AddComponent<EgoMode>();
		ego.AddComponent<Animator>();
		ego.AddComponent<Rigidbody>();
		ego.AddComponent<CapsuleCollider>();
		GameObject tirePoint = Node("TirePoint", ego.transform);
		tirePoint.AddComponent<TireControl>();
		Node("Camera", tirePoint.transform).transform.localPosition = new Vector3(0, 0.9f, -3);
		// Tire sits directly under TirePoint, because ChildTrigger finds TireControl on its
		// parent.
		GameObject tire = Node("Tire", tirePoint.transform);
		tire.AddComponent<MeshCollider>();
		tire.AddComponent<ChildTrigger>();

		GameObject areas = new GameObject("Areas");
		areas.AddComponent<AreasControl>();
		for (int s = 0; s < lengths.Length; s++) {
			// Slides 0 to 3 go to Area 0 and slides 4 to 6 to Area 1.
			string area = "Area " + (s < 4 ? 0 : 1);
			// Find returns null the first time an area comes up, so ?? builds the area and its
			// Slides node, and later slides reuse it. For example, s = 4 misses "Area 1/Slides"
			// and builds it.
			Transform slides = areas.transform.Find(area + "/Slides") ?? Node("Slides", Node(area, areas.transform).transform).transform;
			// childCount numbers slides within their own area, so s = 4 becomes "RealSlide 0" of
			// Area 1.
			GameObject slide = Node("RealSlide " + slides.childCount, slides);
			GameObject generated = Node("GeneratedSlide", slide.transform);
			// One point per 10 units of length plus one: length 80 gives 9 points and 130 gives
			// 14.
			Vector3[] points = new Vector3[(int)lengths[s] / 10 + 1];
			for (int k = 0; k < points.Length; k++) {
				// Each point drops 3 and advances 10. The sideways offset follows the sine of the
				// index, so slide 0, with swing 0, is a straight line.
				points[k] = new Vector3(swings[s] * (float)Math.Sin(k), -3 * k, 10 * k);
			}
			generated.AddComponent<MeshSplinesAndExtrusion>().points = points;
			SlideTraps traps = generated.AddComponent<SlideTraps>();
			traps.time = times[s];
			// The template paddle stays inactive. ResetTraps instantiates it as "Paddle(Clone)"
			// and activates each copy.
			traps.paddle = Node("Paddle", generated.transform);
			traps.paddle.AddComponent<Collider>();
			traps.paddle.SetActive(false);
			traps.paddlePlaces = paddlePlaces[s % 2];
			Transform item = Node("Item", slide.transform).transform;
			// Three coin objects per slide, named as Instantiate names copies, plus one of each
			// push and slow-down item. Each gets a Collider, so Touchable can hand it to the tyre.
			foreach (string name in new[] { "CoinSecond(Clone)", "CoinSecond(Clone)", "CoinSecond(Clone)", "PushLeftwards", "PushRightwards", "SlowDown" }) {
				Node(name, item).AddComponent<Collider>();
			}
		}

		GameObject canvas = UI("Canvas", null);
		canvas.AddComponent<UIControl>();
		Button("Play", UI("Start", canvas.transform), gameManager.ShowMissions);
		GameObject missions = UI("Missions", canvas.transform);
		UIMissionControl missionControl = missions.AddComponent<UIMissionControl>();
		Button("ArrowL", missions, () => missionControl.Browse(false));
		Button("ArrowR", missions, () => missionControl.Browse(true));
		Button("Back", missions, gameManager.ShowMenu);
		GameObject block = UI("MissionBlock 0", UI("MissionBlocks", missions.transform).transform);
		block.AddComponent<UIMissionBlockControl>();
		// Only block 0 is built, with buttons named 0 to 4. Each has a Number text and images for
		// the lock and stars.
		for (int j = 0; j < 5; j++) {
			// Its click listener is added by UIMissionBlockButtonControl.
			GameObject button = Button("" + j, block, () => { });
			button.AddComponent<UIMissionBlockButtonControl>();
			UI("Number", button.transform).AddComponent<Text>().text = "1";
			foreach (string name in new[] { "Locked", "Star1", "Star2", "Star3", "Star1 (1)", "Star2 (1)", "Star3 (1)" }) {
				UI(name, button.transform).AddComponent<Image>();
			}
		}
		GameObject countdown = UI("Countdown", canvas.transform);
		countdown.AddComponent<Text>();
		countdown.AddComponent<UICountdown>();
		UI("Hint", countdown.transform).AddComponent<Text>().text = "Coins add seconds.";
		// Continue on the countdown panel restarts the ride: it passes "restart" to PauseInput,
		// not "continue".
		Button("Continue", countdown, () => gameManager.PauseInput("restart"));
		GameObject countdownSmall = UI("CountdownSmall", canvas.transform);
		countdownSmall.AddComponent<Text>();
		countdownSmall.AddComponent<UICountdownSmall>();
		GameObject pause = UI("Pause", canvas.transform);
		Button("Continue", pause, () => gameManager.PauseInput("continue"));
		Button("Restart", pause, () => gameManager.PauseInput("restart"));
		Button("Abort", pause, () => gameManager.PauseInput("abort"));
		GameObject end = UI("End", canvas.transform);
		UI("AddInfo", end.transform).AddComponent<Text>();
		foreach (string name in new[] { "Star1", "Star2", "Star3" }) {
			UI(name, end.transform).AddComponent<Image>();
		}
		Button("Next", end, gameManager.ShowMissions);
		UI("Flash", canvas.transform).AddComponent<Image>();
	}

	public static void Command(string line) {
		// Splits into at most two parts, so the argument keeps its spaces, as in "click
		// Canvas/Missions/MissionBlocks/MissionBlock 0/0".
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1] : "";
		switch (words[0]) {
		// With the when guard, a bad count such as "run x" falls to default and is reported as
		// unknown.
		case "run" when int.TryParse(arg, out int frames):
			for (int i = 0; i < frames; i++) {
				PlayerLoop.RunFrame();
			}
			break;
		case "click":
			Transform target = Find(arg);
			Button button = target == null ? null : target.GetComponent<Button>();
			// A press only goes through for a button a player could reach: it exists, is
			// interactable, and it and every ancestor are active.
			if (button != null && button.interactable && target.gameObject.activeInHierarchy) {
				button.onClick.Invoke();
			} else {
				Console.WriteLine(arg + " can't be pressed.");
			}
			break;
		// PressKey makes the key down only in the next frame, so a run has to follow for anything
		// to see it.
		case "key" when arg == "escape":
			Input.PressKey(KeyCode.Escape);
			break;
		// The invariant culture makes "tilt -0.5" parse the same whatever the machine's locale.
		case "tilt" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float x):
			Input.acceleration = new Vector3(x, 0, 0);
			break;
		case "enter":
		case "exit":
			// Only objects under the slide that TireControl holds can be touched. With no slide,
			// the command prints that nothing was found.
			GameObject slide = Find("Ego/TirePoint").GetComponent<TireControl>().slide;
			Collider col = slide == null ? null : Touchable(slide.transform, arg);
			if (col != null) {
				// The collider is delivered to the Tire object the way a physics trigger would be.
				// Its ChildTrigger then passes it on to TireControl.
				Find("Ego/TirePoint/Tire").gameObject.SendMessage(words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", col);
			} else {
				Console.WriteLine("No " + arg + " on the slide.");
			}
			break;
		case "show":
			Show(Find("Canvas"), "Canvas");
			// GUI.lines holds only the labels from the last frame's OnGUI calls.
			GUI.lines.ForEach(Console.WriteLine);
			Console.WriteLine("Tyre at " + Find("Ego").position);
			break;
		case "":
			break;
		default:
			Console.WriteLine("Unknown command: " + line);
			break;
		}
	}

	// A path from the scene's roots, as "Canvas/Start/Play".
	public static Transform Find(string path) {
		// Paths start at a root such as Canvas or Ego. The result is null if any name along the
		// path is missing.
		return scene.Find("/" + path);
	}

	// The first active object of that name, with a Collider, under t.
	private static Collider Touchable(Transform t, string name) {
		// Depth first in child order, skipping inactive objects and everything under them. A name
		// match without a Collider is passed over, and its children are not searched.
		foreach (Transform child in t) {
			if (!child.gameObject.activeSelf) continue;
			Collider col = child.name == name ? child.GetComponent<Collider>() : Touchable(child, name);
			if (col != null) return col;
		}
		return null;
	}

	private static void Show(Transform t, string path) {
		// Checking activeSelf is enough, because an inactive parent has already stopped the walk
		// before its children.
		if (!t.gameObject.activeSelf) return;
		Text text = t.GetComponent<Text>();
		Button button = t.GetComponent<Button>();
		// Prints a line such as "Canvas/Countdown: Bonus: 1 Sec."; a button that is not
		// interactable gets " [locked]".
		Console.WriteLine(path + (text != null ? ": " + text.text : "") + (button != null && !button.interactable ? " [locked]" : ""));
		foreach (Transform child in t) {
			Show(child, path + "/" + child.name);
		}
	}

	private static GameObject Node(string name, Transform parent) {
		GameObject node = new GameObject(name);
		// Setting parent moves the object out of the roots list, where the GameObject constructor
		// put it, to the end of the parent's children.
		node.transform.parent = parent;
		return node;
	}

	private static GameObject UI(string name, Transform parent) {
		// Passing RectTransform makes a RectTransform the object's transform, as UI objects have.
		GameObject node = new GameObject(name, typeof(RectTransform));
		node.transform.parent = parent;
		return node;
	}

	private static GameObject Button(string name, GameObject parent, Action onClick) {
		GameObject button = UI(name, parent.transform);
		button.AddComponent<Image>();
		// onClick combines listeners, so any added later run after this one.
		button.AddComponent<Button>().onClick.AddListener(onClick);
		return button;
	}
}
