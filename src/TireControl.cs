/*
 * Drives the player's tyre down a spline slide on each physics step. StartSlide sets up the run
 * and makes the Ego body kinematic. FixedUpdate then advances forward speed and sideways offset
 * and places Ego on the spline. EndSliding either hands Ego back to physics or freezes time. Tilt
 * input read in Update steers, and trigger callbacks from child colliders set push, slow-down,
 * paddle and coin effects. The UI scripts read sliding, countdown, endReason and the coin bundle
 * count, and FixedUpdate relies on q and slide, so StartSlide must run before sliding becomes
 * true.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class TireControl : MonoBehaviour {

	/// <summary>
	/// Sideways offset bands: past XPOSMAX1 the tyre is pushed back toward the centre and drawn at
	/// half distance, and past XPOSMAX2 any outward motion is zeroed.
	/// </summary>
	private const float XPOSMAX2 = 1.9f;
	private const float XPOSMAX1 = 0.8f;
	private GameManager gameManager;
	/// <summary>
	/// The slide's "GeneratedSlide" child; its MeshSplinesAndExtrusion supplies the length,
	/// positions and tangents used every step.
	/// </summary>
	private GameObject q;
	public GameObject slide;
	private Animator m_Animator;
	public  bool sliding;
	/// <summary>
	/// A value below -1000 means not yet computed; Start sets -1001 and the first sliding
	/// FixedUpdate replaces it.
	/// </summary>
	private float standardSpeed;
	private float actualSpeed;
	private float targetSpeed;
	private float standardCamZ;
	/// <summary>
	/// Seconds left in the run: lowered by 0.02 each physics step, raised by 1 per coin, and read
	/// by the countdown and end-screen UI.
	/// </summary>
	public float countdown;
	private float slidingTime;
	private float startTime = -1;
	/// <summary>
	/// Spline parameter, zPosition divided by the spline length; reaching 1 finishes the slide.
	/// </summary>
	private float t;
	private float xPosition;
	private float zPosition;
	private float zSpeed;
	private float xOver;
	private float xOverReal;
	private float xPositionReal;
	private Vector3 moveVector;
	private float xSpeed;
	private Vector3 camPosition;
	private float realZspeed;
	private float smoothCamZ;
	private float inputDirection;
	public float lastCoinCollected;
	public int amountOfCoinsCollectedinOneBundle;
	private bool pushLeftwards;
	private bool pushRightwards;
	private bool slowDown;
	public bool cameraShake;
	public float timeOfLastSlowDown;
	public float timeOfLastPaddle;
	/// <summary>
	/// Holds "", "timeup" or "finished"; the UI scripts branch on these exact strings.
	/// </summary>
	public string endReason = "";

	private float preferredSpeed = 10;


	void Start() {
		gameManager = transform.Find("/GameManager").GetComponent<GameManager>();
		m_Animator = transform.Find("/Ego").gameObject.GetComponent<Animator>();
		standardSpeed = -1001;

		// Captured once as the camera's rest distance, which the speed-based camera offset is
		// measured from.
		standardCamZ = transform.Find("/Ego/TirePoint/Camera").transform.localPosition.z;
	}

	void OnGUI() {
		if (gameManager.development) {
			GUI.Box(new Rect(10, 40, 150, 20), "" + inputDirection);
			GUI.Box(new Rect(10, 60, 150, 20), "" + realZspeed);
		}
	}
	public void ResetSlide() {
		endReason = "";
	}


	/// <summary>
	/// The run time comes from the slide's SlideTraps.time. The Item children are reactivated
	/// because collected coins are hidden. Ego's rigidbody is made kinematic and its capsule
	/// disabled so FixedUpdate can set its position directly.
	/// </summary>
	public void StartSlide(GameObject _slide) {

		ResetSlide();

		countdown = 10;
		countdown = _slide.transform.Find("GeneratedSlide").GetComponent<SlideTraps>().time;
		transform.Find("/Ego").gameObject.GetComponent<Animator>().SetBool("Slide",true);
		slide = _slide;
		foreach (Transform child in slide.transform.Find("Item")) {
			child.gameObject.SetActive(true);
		}
		sliding = true;
		q = slide.transform.Find("GeneratedSlide").gameObject;
		transform.Find("/Ego").GetComponent<Rigidbody>().isKinematic = true;
		transform.Find("/Ego").GetComponent<CapsuleCollider>().enabled = false;
		t = 0;
		xSpeed = 0;
		zSpeed = 5;
		xPosition = 0;
		zPosition = 0;
		Debug.Log("Length of Slide: " + q.GetComponent<MeshSplinesAndExtrusion>().Length());
		startTime = Time.fixedTime;
		actualSpeed = 0;
	}
	private void EndSliding() {
		EndSliding ("");
	}
	/// <summary>
	/// The star count uses (int)countdown+1, so 3.4 seconds left counts as 4, matching the
	/// whole-second value the UI shows.
	/// </summary>
	private void EndSliding(string s) {
		endReason = s;

		// Analytics
		const string EventName = "SlideOver";
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add ("reason", endReason);
		eventParams.Add ("slideNumber", gameManager.slideNumber); // This time as an Integer
		eventParams.Add ("slideNumberAsStr", gameManager.slideNumber.ToString());
		eventParams.Add ("slideNumberStr", "S "+ gameManager.slideNumber.ToString());
		eventParams.Add ("stars", "St " +gameManager.HowManyStars(gameManager.slideNumber,(int)countdown+1).ToString());
		Analytics.CustomEvent(EventName, eventParams);

		slidingTime = Time.fixedTime - startTime;
		sliding = false;

		// On any end except time up, the tyre collider is re-enabled and Ego gets a velocity along
		// the spline's end tangent at the current speed, so it keeps moving off the slide; time up
		// instead freezes the game with timeScale 0.
		if (s != "timeup") {
			transform.Find("Tire").GetComponent<MeshCollider>().enabled = true;
			transform.Find("/Ego").GetComponent<Rigidbody>().isKinematic = false;
			transform.Find("/Ego").GetComponent<Rigidbody>().velocity = 
				q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(0.999f) * zSpeed;
		} else {
			
			Time.timeScale = 0f;
		}

		if (s == "finished") {
			// Only a better star result overwrites the stored one, and the save happens only on a
			// finished run.
			if (gameManager.datapool.slides[gameManager.slideNumber].stars < gameManager.HowManyStars(gameManager.slideNumber,(int) countdown+1)) {
				gameManager.datapool.slides[gameManager.slideNumber].stars = gameManager.HowManyStars(gameManager.slideNumber,(int) countdown+1);

			}
			gameManager.Save();
		}
		gameManager.TryInterAd();
	}

	private void Countdown() {
		// A fixed 0.02 is subtracted per physics step, so this tracks real seconds only while the
		// fixed timestep is 0.02 s.
		countdown = countdown - 0.02f;
		if (countdown < 0) {

			EndSliding("timeup");
		}
	}
	void FixedUpdate()  {
		if (sliding) {
			
			Countdown();
			CoinCounting();

			if (standardSpeed < -1000) {
				standardSpeed =  1/q.GetComponent<MeshSplinesAndExtrusion>().Length() * 3;
				actualSpeed = 0;
			}


			float zSpeedShould = 0;
			// The target speed comes from the slope: a tangent pointing 30° downward has
			// normalized y -0.5, which gives 10.
			zSpeedShould = 20f * -q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(t).normalized.y;
			if (pushLeftwards || pushRightwards) zSpeedShould += 5;

			float zSpeedShouldMax = 200f * -q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(t).normalized.y;

			if (zSpeed > zSpeedShouldMax) {
			}
			// This drag term means zSpeed settles where 20·(-y) equals 0.15·zSpeed, about 66.7 for
			// that 30° slope.
			zSpeedShould = zSpeedShould - zSpeed * 0.15f;

				
			zSpeed = zSpeed + zSpeedShould * 0.02f;
			// Inside a slow-down zone the speed shrinks by 20% every step; the floor of 3 keeps
			// the tyre moving.
			if (slowDown) zSpeed = zSpeed * 0.8f;
			if (zSpeed < 3) {
				zSpeed = 3;
			}


			// For 0.2 s after a paddle hit the speed is scaled by 1 minus the elapsed time, so
			// 0.05 s after the hit it is multiplied by 0.95.
			if (timeOfLastPaddle+ 0.2f > Time.time) {
				zSpeed = zSpeed * (1f-(Time.time-timeOfLastPaddle));
			}

			// The speed actually applied to position is zSpeed moved one unit toward
			// preferredSpeed: zSpeed 3 becomes 4, zSpeed 20 becomes 19, and anything within ±1 of
			// 10 becomes exactly 10.
			realZspeed = zSpeed;
			if (zSpeed > preferredSpeed-1 && zSpeed < preferredSpeed+1) {
				realZspeed = preferredSpeed;
			} else if(zSpeed <= preferredSpeed-1) {
				realZspeed = realZspeed + 1;
			} else {
				realZspeed = realZspeed - 1;
			}
			zPosition = zPosition + realZspeed * 0.02f;
			t = zPosition / q.GetComponent<MeshSplinesAndExtrusion>().Length();


			// Ego is placed on the spline centre line here; the sideways offset and lift are added
			// further down in the same step.
			transform.Find("/Ego").transform.position = 
				slide.transform.position + 
					q.GetComponent<MeshSplinesAndExtrusion>().GetPositionReal(t) + 
					new Vector3(0,0,0)
					;

			Vector3 lookPos = ( transform.position) +
				q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(t);

			transform.Find("/Ego").transform.LookAt(lookPos);
			lookPos = (transform.position) + 1*q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(t);
			Vector3 lookPosForward = (slide.transform.position + q.GetComponent<MeshSplinesAndExtrusion>().GetPositionReal(t+1/q.GetComponent<MeshSplinesAndExtrusion>().Length()));
			float tireRotationNeeded;


			Vector3 calcPos = lookPosForward- transform.position;
			Vector3 calcLookPos = lookPos - transform.position;
			// Signed angle in the horizontal plane between the current tangent and the direction
			// to the point one length unit further along; this measures how sharply the slide
			// bends.
			tireRotationNeeded = 
				Vector2.Angle(new Vector2(calcPos.x,calcPos.z), new Vector2(calcLookPos.x,calcLookPos.z));
			Vector3 sign = Vector3.Cross(calcLookPos,calcPos);
			// The sign of the cross product's y tells a left bend from a right bend.
			if (sign.y < 0) tireRotationNeeded = -tireRotationNeeded;

			// Seitenbeschleunigung von innen nach aussen mit Zeit, bzw von aussen nach innen mit XPos ***
			float seitenBeschleunigung = 0;
			float direction = 0;
			direction = 3f * inputDirection;
			
			float maxTriangle;
			if (xPosition > 0) {
				maxTriangle = XPOSMAX2 - xPosition;
			} else {
				maxTriangle = xPosition + XPOSMAX2;
			}

			// Bends push the tyre outward in proportion to bend × speed² × 0.002; a 10° bend at
			// speed 10 adds 2.
			direction = direction + tireRotationNeeded * Mathf.Pow(zSpeed,2) * 0.02f * 0.1f;


			if (pushLeftwards) {
				direction = direction + 5;
			}
			if (pushRightwards) {
				direction = direction - 5;
			}


			float xOver = 0;

			// Past ±0.8 the tyre is pushed back in proportion to how far into the 0.8–1.9 band it
			// is. For example, 1.35 gives xOver 0.5.
			if (xPosition > XPOSMAX1) {
				xOver = (xPosition - XPOSMAX1) / (XPOSMAX2 - XPOSMAX1);
				direction = direction - xOver*1f;
			}
			if (xPosition < -XPOSMAX1) {
				xOver = (xPosition + XPOSMAX1) / (XPOSMAX2 -XPOSMAX1);
				direction = direction - xOver*1f;
			}

			if (xPosition > XPOSMAX2  && direction > 0) {
				direction = 0;

			}

			if (xPosition < -XPOSMAX2 && direction < 0) {
				direction = 0;

			}


			// While in the outer band, motion further outward is damped by 5% on each step.
			if (xOver > 0 && direction > 0) {
				direction = 0.95f *direction;
			}
			if (xOver < 0 && direction < 0) {
				direction = 0.95f *direction;
			}
			xPosition = xPosition + direction * 0.02f;
			// ***

			xPositionReal = xPosition;

			// The drawn offset grows at half rate past 0.8, so an xPosition of 1.9 is shown at
			// 1.35.
			if (xPositionReal > XPOSMAX1) {
				xPositionReal = XPOSMAX1 + (xPositionReal - XPOSMAX1)*0.5f;
			}
			if (xPositionReal < -XPOSMAX1) {
				xPositionReal = -XPOSMAX1 + (xPositionReal + XPOSMAX1)*0.5f;
			}
			// The lift grows with xOver so the tyre rides up the wall. The offset runs along the
			// tangent crossed with world up, which is horizontal and perpendicular to travel.
			transform.Find("/Ego").transform.position = transform.Find("/Ego").transform.position + new Vector3(0,0.2f + 0.25f * Mathf.Abs(xOver),0) +  Vector3.Cross(q.GetComponent<MeshSplinesAndExtrusion>().GetTangentReal(t),new Vector3(0,1f,0)).normalized
				* xPositionReal
				;

			// Ego rolls by up to 45° with xOver, and the camera is counter-rolled by the same
			// amount.
			transform.Find("/Ego").transform.Rotate(0, 0, -xOver * 45);
			transform.Find("/Ego/TirePoint/Camera").transform.localEulerAngles = new Vector3(0,0,xOver * 45);
			// The camera backs off as speed rises: at speed 10 it sits at standardCamZ, and at 20
			// it sits one unit further back.
			float camZOffset = standardCamZ - (zSpeed*0.1f - 1);
			if (smoothCamZ < camZOffset) {
				smoothCamZ = camZOffset + (camZOffset-smoothCamZ)*0.1f;
			}
			if (smoothCamZ > camZOffset) {
				smoothCamZ = camZOffset - (smoothCamZ-camZOffset)*0.1f;
			}

			transform.Find("/Ego/TirePoint/Camera").transform.localPosition = new Vector3(0, 0.9f,camZOffset);
			// This world position is saved so that, after the run ends, the else branch pins the
			// camera where it last was.
			camPosition = transform.Find("/Ego/TirePoint/Camera").transform.position;
			if (t >= 1) {
				EndSliding("finished");
			}
		} else {
			transform.Find("/Ego/TirePoint/Camera").transform.position = camPosition;

		}

		// The animator receives the mean of the last five inputDirection samples, which smooths
		// the tyre lean.
		inputDirectionSmooth.Add(inputDirection);
		if (inputDirectionSmooth.Count > 5) {
			inputDirectionSmooth.RemoveAt(0);
		}

		float averageDirection = 0;
		for(int i = 0; i < inputDirectionSmooth.Count; i++) {
			averageDirection = averageDirection + inputDirectionSmooth[i];

		}
		if (inputDirectionSmooth.Count > 0) averageDirection = averageDirection / inputDirectionSmooth.Count;
		transform.Find("/Ego").gameObject.GetComponent<Animator>().SetFloat("TireAccel",averageDirection);
	}

	List<float> inputDirectionSmooth = new List<float>();
	public float getAngle(Vector3 a, Vector3 b) {
		a = a.normalized;
		b = b.normalized;
		// Returns a signed angle in radians in the XY plane; the difference is not wrapped, so it
		// can range beyond ±π.
		return Mathf.Atan2(b.y, b.x) - Mathf.Atan2(a.y, a.x);
	}

	void Update() {
	

		inputDirection = 0;

		// Device tilt is scaled and clamped to -1..1, so an acceleration x of 0.1 gives -0.6. It
		// is forced to 0 when not sliding so the tyre lean relaxes.
		inputDirection = -6 * Input.acceleration.x;

		if (inputDirection > 1) inputDirection = 1;
		if (inputDirection < -1) inputDirection = -1;
		if (!sliding) inputDirection = 0;


	}

	private void CoinCollected() {
		Debug.Log("Coin collected");
		lastCoinCollected = Time.time;
		// Each coin adds one second to the run.
		countdown = countdown + 1;
		amountOfCoinsCollectedinOneBundle = amountOfCoinsCollectedinOneBundle + 1;

	}
	private void CoinCounting() {
		// Coins count as one bundle while each arrives within 2 seconds of the previous one.
		if (lastCoinCollected + 2 < Time.time) { // a bundle is when a certain timeframe is between the collection of different coins
			amountOfCoinsCollectedinOneBundle = 0;
		}
	}

	/// <summary>
	/// Triggers are matched by object name. The push and slow-down flags stay set until the
	/// matching exit, while a paddle has only a time stamp because its effect fades on its own.
	/// </summary>
	public void ChildTriggerEnter(Collider col) {
		Debug.Log ("Crash: " +col.name);
		
		if (col.name == "PushLeftwards") {
			pushLeftwards = true;
		}
		if (col.name == "PushRightwards") {
			pushRightwards = true;
		}
		if (col.name == "SlowDown") {
			
			timeOfLastSlowDown = Time.time;
			slowDown = true;
		}
		if (col.name == "Paddle(Clone)") {
			timeOfLastPaddle = Time.time;
		}
		if (col.name == "CoinSecond(Clone)") {
			CoinCollected();
			// The coin is hidden so it cannot be collected twice; StartSlide shows it again on the
			// next run.
			col.gameObject.SetActive(false);	
		}
	}
	public void ChildTriggerExit(Collider col) {
		cameraShake = false;
		if (col.name == "PushLeftwards") {
			pushLeftwards = false;
		}
		if (col.name == "PushRightwards") {
			pushRightwards = false;
		}
		if (col.name == "SlowDown") {
			slowDown = false;
		}
	}
}
