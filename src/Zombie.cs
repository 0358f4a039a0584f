/*
 * Drives a zombie enemy as a state machine. Update calls one Check method for the current state,
 * and each Check method counts down a randomized timer or watches the survivor. When it is done,
 * it calls the entry method of the next state, which sets the state, animation, sound and
 * collision mode. The zombie rests and roams back and forth around its start X, looks around when
 * a Survivor-tagged collider enters its trigger, chases while the survivor is nearby and not
 * hidden, and hesitates before giving up. Touching a Trap puts it in Lie, where Update and the
 * triggers do nothing until WakeUp plays the wake-up animation, whose End event returns it to
 * Rest.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class Zombie : Context {
	public enum State:int {Lie, Rest, Roaming, Detect, Chase, Hesitate, Attack};
	public Rigidbody2D range;

	//move
	private Transform transform;
	private SkeletonAnimation animation;
	/// <summary>
	/// Start position captured in Awake; roaming goals are measured from firstX, and roaming holds
	/// y at firstY.
	/// </summary>
	private float firstX;
	private float firstY;
	
	//sound
	public AudioSource audio;
	/// <summary>
	/// Indexed by the SOUND_ constants below, so the array needs at least four clips.
	/// </summary>
	public AudioClip[] zombieSounds; //0:default, 1:hesitate, 2:chase, 3:attack
	private const int SOUND_DEFAULT = 0;
	private const int SOUND_HESITATE = 1;
	private const int SOUND_CHASE = 2;
	private const int SOUND_ATTACK = 3;
	/// <summary>
	/// -1 matches no clip index, so the first PlaySound call always plays.
	/// </summary>
	private int soundType = -1;

	//AI
	private PolygonCollider2D collider;
	private Rigidbody2D rigidBody;
	
		//rest, roaming
	public float RoamingRange;
	public float RestCycle;
	public float RestTime;
	public float DetectTime;
	/// <summary>
	/// Randomness factor: each timer and goal adds a random fraction, between 0 and Exceptionally,
	/// of a share of its base value.
	/// </summary>
	public float Exceptionally;

	/// <summary>
	/// Holds ACTION_MOVE_LEFT or ACTION_MOVE_RIGHT and decides both the side of the next goal and
	/// the facing rotation.
	/// </summary>
	private int zombieDirection;
	private float currentGoalX;
	private float currentRoamingCycle;
	private float currentRestTime;
	private float currentDetectTime;
	
		//chase, hesitate
	private float maximumDistance;

	private Survivor survivor;
	/// <summary>
	/// Stops OnTriggerStay2D from detecting again every frame; Rest clears it, so a survivor still
	/// inside the trigger is detected again.
	/// </summary>
	private bool isFind;
	/// <summary>
	/// Set when the survivor enters or stays in the trigger and cleared on exit; CheckChase and
	/// CheckHesitate read it.
	/// </summary>
	private bool isNearby;
	public State state;
	
	//initialize
	private void Awake() {
		//load component
		transform = GetComponent<Transform>();
		animation = GetComponent<SkeletonAnimation>();
		
		firstX = transform.localPosition.x;
		firstY = transform.localPosition.y;
		collider = GetComponentInChildren<PolygonCollider2D>();
		rigidBody = GetComponent<Rigidbody2D>();

		//initialize
		maximumDistance = 3.0f;

		isFind = false;
		isNearby = false;
	}
	
	private void Start() {
		// Lets the End event of the wake-up animation bring the zombie back to Rest.
		animation.state.Event += OnEvent;
		zombieDirection = ACTION_MOVE_LEFT;
		survivor = FindObjectOfType<Survivor>();
		// Only Rest and Lie are set up here; both need a first goal, and Lie also puts the range
		// body to sleep.
		Setting();
	}
	
	private void Setting() {
		switch (state) {
			case State.Rest:
				PlaySound(SOUND_DEFAULT);

				CalculateGoalX();
				Rest();
				break;
			case State.Lie:
				CalculateGoalX();
				range.Sleep();
				break;
		}
	}
	
	private void OnEvent(Spine.TrackEntry entry, Spine.Event e) {
		switch (entry.ToString()) {
			// Only the End event of the "Wake up" entry is handled; it wakes the range body and
			// starts resting.
			case "Wake up":
				switch (e.Data.ToString()) {
					case "End":
						range.WakeUp();
						Rest ();
						break;
				}
				break;
		}
	}
	
	/// <summary>
	/// Lie and Attack have no case, so those states do nothing per frame.
	/// </summary>
	private void Update() {
		switch(state) {
			case State.Rest:
				CheckRest();
				break;
			case State.Roaming:
				CheckRoaming();
				break;
			case State.Detect:
				CheckDetect();
				break;
			case State.Chase:
				CheckChase();
				break;
			case State.Hesitate:
				CheckHesitate();
				break;
		}
	}
	
	/// <summary>
	/// True makes the zombie a kinematic trigger that others pass through; false makes it solid and
	/// dynamic.
	/// </summary>
	public void CanPass(bool t) {
		collider.isTrigger = t;
		rigidBody.bodyType = t ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
	}
	
	private void Rest() {
		CanPass(false);
		PlaySound(SOUND_DEFAULT);

		isFind = false;

		state = State.Rest;
		animation.loop = true;
		animation.AnimationName = "Stand";
		// Example: RestTime 2 and Exceptionally 0.5 give a rest of 2 to 3 seconds.
		currentRestTime = RestTime + (RestTime * Random.Range(0.0f, Exceptionally));
	}
	
	private void CheckRest() {
		// A RoamingRange of zero keeps the zombie resting in place with its timer frozen.
		if (RoamingRange == 0.0f) { return; }
		
		currentRestTime -= Time.deltaTime;
		if (currentRestTime <= 0.0f) {
			// Face the goal before walking: ACTION_MOVE_LEFT means the goal is on the left and keeps
			// rotation 0.
			zombieDirection = (currentGoalX < transform.localPosition.x) ? ACTION_MOVE_LEFT : ACTION_MOVE_RIGHT;
			CheckDirection();
			
			CalculateRoamingCycle();
			Roaming();
		}
	}
	
	private void CalculateGoalX() {
		// The goal lies RoamingRange past the start point, plus up to a tenth of it scaled by
		// Exceptionally; ACTION_MOVE_LEFT puts it on the negative side. Example: firstX 10,
		// RoamingRange 4, Exceptionally 0.5, ACTION_MOVE_LEFT gives a goal between 5.8 and 6.
		currentGoalX = firstX + ((RoamingRange + ((RoamingRange / 10.0f) * Random.Range(0.0f, Exceptionally))) * ((zombieDirection == ACTION_MOVE_LEFT) ? -1 : 1));
	}
	
	private void CheckDirection() {
		transform.rotation = Quaternion.Euler(0.0f, (zombieDirection == ACTION_MOVE_LEFT) ? 0.0f : 180.0f, 0.0f);
	}

	private void CalculateRoamingCycle() {
		// Example: RestCycle 5 and Exceptionally 1 give 5 to 6 seconds of walking before resting
		// again.
		currentRoamingCycle = RestCycle + ((RestCycle / 5.0f) * Random.Range(0.0f, Exceptionally));
	}
	
	private void Roaming() {
		CanPass(false);
		PlaySound(SOUND_DEFAULT);

		state = State.Roaming;
		animation.loop = true;
		animation.AnimationName = "Walk";
	}
	
	private void CheckRoaming() {
		currentRoamingCycle -= Time.deltaTime;

		// If the cycle ends before the goal is reached, the goal is kept and the next roam
		// continues toward it.
		if (currentRoamingCycle <= 0.0f) {
			Rest();
		} else {
			// Walks at half a unit per second; the target z of 1 is overwritten by AdjustZAxis
			// right after.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(currentGoalX, firstY, 1.0f), Time.deltaTime / 2.0f);
			AdjustZAxis();

			// On arrival the direction flips, so the next goal lies on the opposite side of
			// firstX.
			if (Tool.Abs(transform.localPosition.x - currentGoalX) < 0.1f) {
				zombieDirection = (zombieDirection == ACTION_MOVE_LEFT) ? ACTION_MOVE_RIGHT : ACTION_MOVE_LEFT;
				CalculateGoalX();
				Rest();
			}
		}
	}

	private void AdjustZAxis() {
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.2f);
	}
	
	public void Detect() {
		CanPass(false);
		PlaySound(SOUND_HESITATE);
		
		CheckChaseDirection();
		
		state = State.Detect;

		// Example: DetectTime 3 and Exceptionally 1 give 3 to 4 seconds of looking around.
		currentDetectTime = DetectTime + ((DetectTime / 3.0f) * Random.Range(0.0f, Exceptionally));
		animation.AnimationName = "LookAround";
	}
	
	private void CheckDetect() {
		currentDetectTime -= Time.deltaTime;
		
		if (currentDetectTime <= 0.0f) {
			// Only horizontal distance counts; within maximumDistance (3) the zombie chases,
			// otherwise it goes back to resting.
			if (CalculateDistance() <= maximumDistance) {
				Chase();
			} else {
				Rest();
			}
		}
	}
	
	private void CheckChaseDirection() {
		zombieDirection = (survivor.gameObject.transform.localPosition.x < transform.localPosition.x) ? ACTION_MOVE_LEFT : ACTION_MOVE_RIGHT;
		CheckDirection();
	}
	
	private float CalculateDistance() {
		return Tool.Abs(survivor.gameObject.transform.localPosition.x - transform.localPosition.x);
	}
	
	private void Chase() {
		CanPass(false);
		PlaySound(SOUND_CHASE);

		state = State.Chase;
		animation.AnimationName = "Run";
	}
	
	private void CheckChase() {
		if (survivor.IsHide() || !isNearby) {
			Hesitate();
		} else {
			// Moves straight at the survivor's full position at one unit per second, twice the
			// roaming speed.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, survivor.gameObject.transform.localPosition, Time.deltaTime);
			AdjustZAxis();
		}
	}

	private void Hesitate() {
		CanPass(false);
		PlaySound(SOUND_HESITATE);

		CheckChaseDirection();
		
		state = State.Hesitate;

		currentDetectTime = DetectTime + ((DetectTime / 3.0f) * Random.Range(0.0f, Exceptionally));
		animation.AnimationName = "LookAround";
	}
	
	private void CheckHesitate() {
		currentDetectTime -= Time.deltaTime;

		// A visible, nearby survivor resumes the chase at once; otherwise the timer set in
		// Hesitate must run out before resting.
		if (survivor.IsHide() || !isNearby) {
			if (currentDetectTime <= 0.0f) {
				Rest();
			} 
		}  else {
			Chase();
		}
	}

	/// <summary>
	/// Update has no Attack case, so the state holds until another method, such as a trigger exit,
	/// changes it.
	/// </summary>
	public void Attack() {
		PlaySound(SOUND_ATTACK);

		state = State.Attack;
		animation.loop = false;
		animation.AnimationName = "Attack";
		range.bodyType = RigidbodyType2D.Kinematic;
		collider.isTrigger = true;
	}

	private void PlaySound(int type) {
		if (soundType != type) {
			soundType = type;
			audio.clip = zombieSounds[soundType];
			audio.Play();
		}
	}

	private void OnTriggerEnter2D(Collider2D collider) {
		if (state == State.Lie) { return; }

		if (collider.gameObject.tag == "Survivor") {
			isFind = true;
			isNearby = true;
			// The stored survivor is replaced by the Survivor found on the entering collider's
			// parents.
			survivor = collider.gameObject.GetComponentInParent<Survivor>();
			Detect();
		}
	}

	private void OnTriggerStay2D(Collider2D collider) {
		// Catches a survivor who was already inside the trigger when Rest cleared isFind.
		if (state == State.Lie || isFind) { return; }

		if (collider.gameObject.tag == "Survivor") {
			isFind = true;
			isNearby = true;
			survivor = collider.gameObject.GetComponentInParent<Survivor>();
			Detect();
		}
	}

	private void OnTriggerExit2D(Collider2D collider) {
		if (state == State.Lie) { return; }

		if (collider.gameObject.tag == "Survivor") {
			isNearby = false;
			// Leaving the trigger drops into Hesitate from any state but Lie, including Chase and
			// Attack.
			Hesitate();
		}
	}
	
	private void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.tag == "Trap") {
			// Lie stops Update and trigger handling; the x snap places the zombie on the trap.
			state = State.Lie;
			animation.AnimationName = "Run";
			collision.gameObject.GetComponent<Trap>().Activate();
			transform.localPosition = new Vector3(collision.transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		}
	}

	public void WakeUp() {
		StartCoroutine("Stand");
	}

	private IEnumerator Stand() {
		// Waits 1.5 seconds before the wake-up animation, whose End event then calls Rest through
		// OnEvent.
		yield return StartCoroutine(Tool.Waitamoment(1.5f));
		animation.AnimationName = "Wake up";
	}
}
