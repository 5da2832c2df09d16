/*
 * Runs the example scene through Program.Command under xunit, with a fresh temporary save folder
 * for every test. The tests check panel activity, texts, button states, the tyre's countdown and
 * position, and the stars kept in GameManager's datapool. Some tests write stars straight into
 * datapool to unlock slides before acting. A frame is 0.02 s, so 50 frames make one second, and
 * the timings below are counted that way.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-ins hold static state (time, input, the scene's roots).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene through its typed commands, from a new start with no save.
public class GameTests {

	private const string Block = "Canvas/Missions/MissionBlocks/MissionBlock ";
	/// <summary>
	/// These look the objects up on every use, so they follow the new scene after NewStart rebuilds
	/// it.
	/// </summary>
	private static GameManager Game { get { return Get<GameManager>("GameManager"); } }
	private static TireControl Tire { get { return Get<TireControl>("Ego/TirePoint"); } }

	public GameTests() {
		// Each test gets its own empty folder, so one test's saves never reach another.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		NewStart();
	}

	private static void NewStart() {
		// Reset empties the roots, clock, input and started set before Build. Without it, the
		// previous scene's objects would keep running alongside the new ones.
		PlayerLoop.Reset();
		Program.Build();
		// One frame lets every active MonoBehaviour run Start and a first Update before any
		// assertion.
		Do("run 1");
	}

	private static void Do(params string[] commands) {
		foreach (string command in commands) {
			Program.Command(command);
		}
	}

	private static T Get<T>(string path) {
		return Program.Find(path).GetComponent<T>();
	}

	private static bool Active(string path) {
		return Program.Find(path).gameObject.activeInHierarchy;
	}

	// How far the tyre goes down the straight first slide in the frames.
	private static float Travel(int frames) {
		// Measured as a difference in the Ego's z, so the tyre's starting point does not matter.
		float z = Program.Find("Ego").position.z;
		Do("run " + frames);
		return Program.Find("Ego").position.z - z;
	}

	private static void Restart() {
		// Escape only counts in the next frame, hence "run 1" before the click; "run 50" then
		// gives the restarted ride one second.
		Do("key escape", "run 1", "click Canvas/Pause/Restart", "run 50");
	}

	private static void AssertNear(Vector3 expected, Vector3 actual) {
		// Vectors are compared to within 0.001 in length, not exactly, since the curve is computed
		// in floats.
		Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void StartShowsTheTitleAndNoStars() {
		Assert.True(Active("Canvas/Start"));
		foreach (string panel in new[] { "Missions", "Countdown", "CountdownSmall", "Pause", "End", "Flash" }) {
			Assert.False(Active("Canvas/" + panel));
		}
		// 1000 entries with zero stars is what PlayerData's constructor gives.
		Assert.Equal(1000, Game.datapool.slides.Length);
		Assert.All(Game.datapool.slides, slide => Assert.Equal(0, slide.stars));
	}

	[Fact]
	public void LevelSelectNumbersLocksAndBrowsesTheSlides() {
		Do("click Canvas/Start/Play", "run 1");
		Assert.True(Active("Canvas/Missions"));
		Assert.False(Active("Canvas/Start"));
		for (int j = 0; j < 5; j++) {
			Assert.Equal("" + (j + 1), Get<Text>(Block + "0/" + j + "/Number").text);
		}
		Assert.True(Get<Button>(Block + "0/0").interactable);
		// Button 1 is locked until slide 0 has a star; one frame after the star is set, it is
		// interactable.
		Assert.False(Get<Button>(Block + "0/1").interactable);
		Game.datapool.slides[0].stars = 1;
		Do("run 1");
		Assert.True(Get<Button>(Block + "0/1").interactable);

		// Block 1 holds slides numbered 6 onward, and with seven slides only its first two buttons
		// show an image.
		Do("click Canvas/Missions/ArrowR", "run 1");
		Assert.False(Active(Block + "0"));
		Assert.False(Active("Canvas/Missions/ArrowR"));
		Assert.Equal("6", Get<Text>(Block + "1/0/Number").text);
		Assert.Equal("7", Get<Text>(Block + "1/1/Number").text);
		for (int j = 0; j < 5; j++) {
			Assert.Equal(j < 2, Get<Image>(Block + "1/" + j).enabled);
		}

		// Escape from the mission list goes back to the title.
		Do("key escape", "run 1");
		Assert.True(Active("Canvas/Start"));
		Assert.False(Active("Canvas/Missions"));
	}

	[Fact]
	public void ARideToTheEndSavesItsStarsAndNeverLowersThem() {
		// With three coins: 3 stars.
		Do("click Canvas/Start/Play", "run 1", "click " + Block + "0/0", "run 10");
		Do("enter CoinSecond(Clone)", "enter CoinSecond(Clone)", "enter CoinSecond(Clone)", "run 400");
		Assert.Equal(3, Game.datapool.slides[0].stars);

		Do("click Canvas/End/Next", "run 1", "click " + Block + "0/0", "run 400");
		// Truncating and adding one rounds the countdown up: 9.3 s left gives 10.
		int secondsLeft = (int)Tire.countdown + 1;
		Assert.Equal(2, Game.HowManyStars(0, secondsLeft));
		Assert.Equal(secondsLeft + " seconds left.", Get<Text>("Canvas/End/AddInfo").text);
		Assert.True(Active("Canvas/End/Star2"));
		Assert.False(Active("Canvas/End/Star3"));

		// Rebuilding loads the save: the second ride's 2 stars did not replace the first ride's 3.
		NewStart();
		Assert.Equal(3, Game.datapool.slides[0].stars);
	}

	[Fact]
	public void TimeUpFreezesAndContinueRestartsWithTheFullTime() {
		// Block 1, button 1 is slide index 6, whose time is 3 s, and the star on index 5 unlocks
		// it. 200 frames are 4 s, which is past that time.
		Game.datapool.slides[5].stars = 1;
		Do("click Canvas/Start/Play", "run 1", "click Canvas/Missions/ArrowR", "run 1", "click " + Block + "1/1", "run 200");
		Assert.Equal("Time up!", Get<Text>("Canvas/Countdown").text);
		Assert.True(Active("Canvas/Countdown/Continue"));
		Assert.True(Active("Canvas/Countdown/Hint"));
		float time = Time.time;
		Do("run 10");
		// Time.time only stays put if timeScale is 0, so the frozen state stops the clock.
		Assert.Equal(time, Time.time);

		Do("click Canvas/Countdown/Continue", "run 1");
		Assert.True(Tire.sliding);
		// The full 3 s less the one frame just run: 2.98.
		Assert.Equal(3 - 0.02f, Tire.countdown, 3);
	}

	[Fact]
	public void CoinsSlowDownPaddlesAndTiltActOnTheTyre() {
		Do("click Canvas/Start/Play", "run 1", "click " + Block + "0/0", "run 50");
		float countdown = Tire.countdown;
		Do("enter CoinSecond(Clone)", "run 1");
		// One coin adds a second; subtract the 0.02 of the frame that follows.
		Assert.Equal(countdown + 1 - 0.02f, Tire.countdown, 3);
		Assert.Equal("Bonus: 1 Sec.", Get<Text>("Canvas/Countdown").text);
		// The first Item child is the first coin: it is hidden once collected and shown again
		// after a restart.
		Transform coin = Program.Find("Areas/Area 0/Slides/RealSlide 0/Item").GetChild(0);
		Assert.False(coin.gameObject.activeSelf);

		Restart();
		Assert.True(coin.gameObject.activeSelf);
		// The distance travelled with no item is the yardstick; SlowDown and a paddle must each
		// cut it below three quarters.
		float free = Travel(20);
		Restart();
		Do("enter SlowDown");
		Assert.True(Travel(20) < free * 0.75f);
		Do("exit SlowDown");
		Restart();
		Do("enter Paddle(Clone)");
		Assert.True(Travel(20) < free * 0.75f);

		// Held at the walls, drawn at half the way past 0.8.
		Restart();
		// Full tilt one way for 2 s, then 2.4 s the other way. Each time x must end between 1.3
		// and 1.4 from the centre.
		Do("tilt -1", "run 100");
		Assert.InRange(Program.Find("Ego").position.x, -1.4f, -1.3f);
		Do("tilt 1", "run 120");
		Assert.InRange(Program.Find("Ego").position.x, 1.3f, 1.4f);
	}

	[Fact]
	public void PauseContinuesRestartsAndAborts() {
		// Slide 5 is the first of Area 1.
		Game.datapool.slides[3].stars = 1;
		// Block 0, button 4 is slide index 4, unlocked by the star on index 3.
		Do("click Canvas/Start/Play", "run 1", "click " + Block + "0/4", "run 50", "key escape", "run 1");
		Assert.True(Active("Canvas/Pause"));
		float countdown = Tire.countdown;
		Do("run 10");
		// While paused, ten frames leave the countdown unchanged.
		Assert.Equal(countdown, Tire.countdown);

		Do("click Canvas/Pause/Continue", "run 10");
		Assert.False(Active("Canvas/Pause"));
		Assert.True(Tire.countdown < countdown);

		Do("key escape", "run 1", "click Canvas/Pause/Restart", "run 1");
		// Slide index 4's time is 19 s, less one frame.
		Assert.Equal(19 - 0.02f, Tire.countdown, 3);

		Do("key escape", "run 1", "click Canvas/Pause/Abort", "run 1");
		Assert.True(Active("Canvas/Missions"));
		// Abort must undo what the slide set: walk mode's settings from EgoMode.ChangeMode, with
		// Area 0 shown again.
		Assert.False(Tire.sliding);
		Assert.False(Get<Animator>("Ego").GetBool("Slide"));
		Assert.False(Get<Rigidbody>("Ego").isKinematic);
		Assert.True(Get<CapsuleCollider>("Ego").enabled);
		Assert.True(Active("Areas/Area 0"));
		Assert.False(Active("Areas/Area 1"));
	}

	[Fact]
	public void AnAdIsShownAfterARideOnlyWhen60SecondsHavePassed() {
		// Console output is captured to count the Chartboost stub's lines, and finally restores it
		// so later tests still print.
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			// Splitting on the phrase gives n + 1 pieces for n matches.
			Func<int> ads = () => output.ToString().Split("interstitial shown").Length - 1;
			Do("click Canvas/Start/Play", "run 1", "click " + Block + "0/0", "run 400");
			Assert.Equal(0, ads());
			// 3000 frames are 60 s. An ad follows that ride, but not the next one, which comes
			// right after.
			Do("click Canvas/End/Next", "run 3000", "click " + Block + "0/0", "run 400");
			Assert.Equal(1, ads());
			Do("click Canvas/End/Next", "run 1", "click " + Block + "0/0", "run 400");
			Assert.Equal(1, ads());
		} finally {
			Console.SetOut(stdout);
		}
	}

	[Fact]
	public void CurveThroughAStraightLineOfPoints() {
		// 3-4-5 steps: 15 long, 0.8 forward for 0.6 down.
		MeshSplinesAndExtrusion curve = new GameObject("GeneratedSlide").AddComponent<MeshSplinesAndExtrusion>();
		// With each end point standing in for its missing neighbour, evenly spaced points keep
		// Catmull-Rom on the straight line, so t = 0.5 lands halfway along.
		curve.points = new[] { new Vector3(0, 0, 0), new Vector3(0, -3, 4), new Vector3(0, -6, 8), new Vector3(0, -9, 12) };
		Assert.Equal(15, curve.Length(), 3);
		AssertNear(new Vector3(0, -4.5f, 6), curve.GetPositionReal(0.5f));
		AssertNear(new Vector3(0, -0.6f, 0.8f), curve.GetTangentReal(0.3f));
		// At t = 1, SampleAt stops at the second-to-last sample, so the last segment still gives a
		// direction.
		AssertNear(new Vector3(0, -0.6f, 0.8f), curve.GetTangentReal(1));
		// t is clamped to 0..1, so 1.5 gives the last point and -1 the first.
		AssertNear(curve.points[3], curve.GetPositionReal(1.5f));
		AssertNear(curve.points[0], curve.GetPositionReal(-1));
	}

	[Fact]
	public void ResetTrapsPlacesFreshPaddlesAtThePlaces() {
		Transform slide = Program.Find("Areas/Area 0/Slides/RealSlide 1");
		SlideTraps traps = slide.Find("GeneratedSlide").GetComponent<SlideTraps>();
		// Called twice, so the first set of copies has to be removed and only one set may remain.
		traps.ResetTraps();
		traps.ResetTraps();
		// Enumerating a Transform yields its direct children, and that is where ResetTraps puts
		// the copies.
		Transform[] paddles = slide.Cast<Transform>().Where(t => t.name == "Paddle(Clone)").ToArray();
		Assert.Equal(traps.paddlePlaces.Length, paddles.Length);
		for (int i = 0; i < paddles.Length; i++) {
			// Both values are in the slide's local space, since the copies are children of the
			// slide.
			AssertNear(traps.GetComponent<MeshSplinesAndExtrusion>().GetPositionReal(traps.paddlePlaces[i]), paddles[i].localPosition);
			Assert.True(paddles[i].gameObject.activeSelf);
		}
	}

	[Fact]
	public void SaveAndLoadKeepTheStarsAndGrowAnOldSave() {
		Game.datapool.slides[7].stars = 2;
		Game.Save();
		// Clearing datapool makes Load rebuild it from the file.
		Game.datapool = null;
		Game.Load();
		Assert.Equal(1000, Game.datapool.slides.Length);
		Assert.Equal(2, Game.datapool.slides[7].stars);

		// A save from when the game had five slides.
		Game.datapool.slides = Game.datapool.slides.Take(5).ToArray();
		Game.datapool.slides[4].stars = 3;
		Game.Save();
		Game.Load();
		Assert.Equal(1000, Game.datapool.slides.Length);
		Assert.Equal(3, Game.datapool.slides[4].stars);
		Assert.Equal(0, Game.datapool.slides[999].stars);

		// A corrupt save file starts with no stars.
		File.WriteAllText(Application.persistentDataPath + "/Waterslide2.dat", "not a save");
		NewStart();
		Assert.True(Active("Canvas/Start"));
		Assert.Equal(0, Game.datapool.slides[4].stars);
	}

	/// <summary>
	/// Each row is slide, seconds left, stars. On slide 0, 8 s give 3 stars and 3 to 7 s give 2; on
	/// slide 8 the bounds rise to 15 and 8.
	/// </summary>
	[Theory]
	[InlineData(0, 8, 3)]
	[InlineData(0, 7, 2)]
	[InlineData(0, 3, 2)]
	[InlineData(0, 2, 1)]
	[InlineData(8, 15, 3)]
	[InlineData(8, 8, 2)]
	[InlineData(8, 7, 1)]
	[InlineData(9, 100, 1)]
	public void StarsAtTheBounds(int slide, int secondsLeft, int stars) {
		Assert.Equal(stars, Game.HowManyStars(slide, secondsLeft));
	}

	[Fact]
	public void SlidesAreNumberedAcrossTwoAreas() {
		// Seven slides: four in Area 0 and three in Area 1, numbered from 0 within each area.
		Assert.Equal(7, Game.HowManySlidesDoesTheGameHave());
		Assert.Equal(0, Game.InWhichAreaIsTheSlide(3));
		Assert.Equal(1, Game.InWhichAreaIsTheSlide(4));
		Assert.Equal(1, Game.InWhichAreaIsTheSlide(6));
		Assert.Equal(3, Game.GlobalIntoLocalSlideNumber(3));
		Assert.Equal(0, Game.GlobalIntoLocalSlideNumber(4));
		Assert.Equal(2, Game.GlobalIntoLocalSlideNumber(6));
	}
}
