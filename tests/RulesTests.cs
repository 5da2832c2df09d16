using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-ins hold static state (time, input, the scene's roots).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests {

	// A straight line of 3-4-5 steps: 15 long, going 0.8 forward for 0.6 down.
	private static readonly Vector3[] line = { new Vector3(0, 0, 0), new Vector3(0, -3, 4), new Vector3(0, -6, 8), new Vector3(0, -9, 12) };

	public RulesTests() {
		PlayerLoop.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
	}

	private static GameObject Node(string name, Transform parent) {
		GameObject node = new GameObject(name);
		node.transform.parent = parent;
		return node;
	}

	private static void AssertNear(Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 0.001f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void CurveThroughAStraightLineOfPoints() {
		MeshSplinesAndExtrusion curve = new GameObject("GeneratedSlide").AddComponent<MeshSplinesAndExtrusion>();
		curve.points = line;
		Assert.Equal(15, curve.Length(), 3);
		AssertNear(new Vector3(0, -4.5f, 6), curve.GetPositionReal(0.5f));
		AssertNear(new Vector3(0, -0.6f, 0.8f), curve.GetTangentReal(0.3f));
		AssertNear(new Vector3(0, -0.6f, 0.8f), curve.GetTangentReal(1));
		AssertNear(line[3], curve.GetPositionReal(1.5f));
		AssertNear(line[0], curve.GetPositionReal(-1));
	}

	[Fact]
	public void ResetTrapsPlacesFreshPaddlesAtThePlaces() {
		GameObject slide = new GameObject("RealSlide 0");
		GameObject generated = Node("GeneratedSlide", slide.transform);
		generated.AddComponent<MeshSplinesAndExtrusion>().points = line;
		SlideTraps traps = generated.AddComponent<SlideTraps>();
		traps.paddle = Node("Paddle", generated.transform);
		traps.paddle.SetActive(false);
		traps.paddlePlaces = new[] { 0.2f, 0.5f };

		traps.ResetTraps();
		traps.ResetTraps();

		Transform[] paddles = slide.transform.Cast<Transform>().Where(t => t.name == "Paddle(Clone)").ToArray();
		Assert.Equal(2, paddles.Length);
		AssertNear(new Vector3(0, -1.8f, 2.4f), paddles[0].localPosition);
		AssertNear(new Vector3(0, -4.5f, 6), paddles[1].localPosition);
		Assert.True(paddles[0].gameObject.activeSelf);
	}

	[Fact]
	public void SaveAndLoadKeepTheStarsAndGrowAnOldSave() {
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.datapool = new PlayerData();
		gameManager.datapool.slides[7].stars = 2;
		gameManager.Save();
		gameManager.datapool = null;
		gameManager.Load();
		Assert.Equal(1000, gameManager.datapool.slides.Length);
		Assert.Equal(2, gameManager.datapool.slides[7].stars);

		// A save from when the game had five slides.
		gameManager.datapool.slides = gameManager.datapool.slides.Take(5).ToArray();
		gameManager.datapool.slides[4].stars = 3;
		gameManager.Save();
		gameManager.Load();
		Assert.Equal(1000, gameManager.datapool.slides.Length);
		Assert.Equal(3, gameManager.datapool.slides[4].stars);
		Assert.Equal(0, gameManager.datapool.slides[999].stars);
	}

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
		Assert.Equal(stars, new GameObject("GameManager").AddComponent<GameManager>().HowManyStars(slide, secondsLeft));
	}

	[Fact]
	public void SlidesAreNumberedAcrossTwoAreas() {
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		GameObject areas = new GameObject("Areas");
		for (int a = 0; a < 2; a++) {
			Transform slides = Node("Slides", Node("Area " + a, areas.transform).transform).transform;
			for (int k = 0; k < 4 - a; k++) {
				Node("RealSlide " + k, slides);
			}
		}
		Assert.Equal(7, gameManager.HowManySlidesDoesTheGameHave());
		Assert.Equal(0, gameManager.InWhichAreaIsTheSlide(3));
		Assert.Equal(1, gameManager.InWhichAreaIsTheSlide(4));
		Assert.Equal(1, gameManager.InWhichAreaIsTheSlide(6));
		Assert.Equal(3, gameManager.GlobalIntoLocalSlideNumber(3));
		Assert.Equal(0, gameManager.GlobalIntoLocalSlideNumber(4));
		Assert.Equal(2, gameManager.GlobalIntoLocalSlideNumber(6));
	}
}
