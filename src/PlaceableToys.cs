/*
 * Small scene components: paint fireworks, sorting overrides, foreground animator culling,
 * controller-dependent icons, a train sound, a movement trail, randomized effect delays, a pulsing
 * color, scrolling backgrounds and a scrolling message. Several GameActors share one pattern:
 * OnGenericTriggerInit marks them as bound to a trigger so they wait, OnGenericTriggerEnter starts
 * or toggles them, and ResetActor restores their start state. PulsingColor, ScrollingBackground
 * and ScrollingMessage also pause Update while the player is far away, using a coroutine that
 * compares squared distances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
using CysaTra.Inputs;
using Holoville.HOTween;
using System.Linq;


/// <summary>
/// Fires paint fireworks at random points inside its collider, shrunk by borderMargin, once every
/// burstDelay.
/// </summary>
public class FireworkZone : GameActor {
	private bool boundToTrigger;
	public float burstDelay = 0.2f;
	public int dropPerBurst = 7;
	public float borderMargin = 4f;

	private Collider colliderComponent;

	/// <summary>
	/// Stops the running emission; unbound zones restart at once, while trigger-bound zones stay
	/// quiet until triggered again.
	/// </summary>
	public override void ResetActor() {
		StopAllCoroutines();
		if (!boundToTrigger) StartCoroutine(Coroutine_Emit());
	}

	override protected void Start() {
		base.Start();
		colliderComponent = GetComponent<Collider>();
		if (!boundToTrigger) StartCoroutine(Coroutine_Emit());
	}

	IEnumerator Coroutine_Emit() {

		while (true) {

			// The integer Random.Range excludes its maximum, so the paint type is 1, 2 or 3.
			PaintType randomPaint = (PaintType)UnityEngine.Random.Range(1, 4);
			// Example: collider x from 0 to 20 with margin 4 gives an x between 4 and 16.
			Vector3 randomPosition = new Vector3(
				UnityEngine.Random.Range(colliderComponent.bounds.min.x + borderMargin, colliderComponent.bounds.max.x - borderMargin),
				UnityEngine.Random.Range(colliderComponent.bounds.min.y + borderMargin, colliderComponent.bounds.max.y - borderMargin),
				0
			);
			FeedbackObject explosion = GD.FeedbackData.BulbExplode.Play(randomPosition, null, true);
			if (explosion) {
				explosion.GetParticleSystem(0).startColor = GD.GetPaintColor(randomPaint);
			}
			GameManager.Instance.CreatePaintExplosion(dropPerBurst, 30f, 40f, randomPaint, null, randomPosition, true, true);

			yield return new WaitForSeconds(burstDelay);
		}
	}

	public override void OnGenericTriggerInit(Trigger source) {
		boundToTrigger = true;
	}

	public override void OnGenericTriggerEnter() {
		StartCoroutine(Coroutine_Emit());
	}
}

public class Foam : MonoBehaviour {

}

public class ForceSortingLayerAndOrder : MonoBehaviour {
	public string sortingLayer;
	public int sortingOrder;
	public int refOrder;

	void Awake() {
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers) {
			renderer.sortingLayerName = sortingLayer;
			// Shifts every child so that refOrder maps to sortingOrder while relative orders are
			// kept. For example, sortingOrder 10, refOrder 2 and a renderer at 5 gives 13.
			renderer.sortingOrder = sortingOrder + renderer.sortingOrder - refOrder;
		}
	}
}

public class Foreground : MonoBehaviour {
	public Color tint = Color.white;
	public bool visible = true;

	public void Awake() {
		var anims = GetComponentsInChildren<Animator>();
		// CullCompletely stops these animators entirely while they are off screen.
		foreach (var anim in anims) anim.cullingMode = AnimatorCullingMode.CullCompletely;
	}
}

/// <summary>
/// Re-picks its sprite every LateUpdate so the shown icon follows the connected controller.
/// </summary>
public class InputSkin : MonoBehaviour {

	public Sprite keyboard;
	public Sprite xbox;
	public Sprite xboxOne;
	public Sprite playstation;
	public Sprite nintendoSwitch;

	[Header("Optionnal Filter")]
	public Sprite onlyWhenSpriteIs;

	private SpriteRenderer sr;
	private Image img;

	void OnEnable() {
		sr = GetComponent<SpriteRenderer>();
		img = GetComponent<Image>();
		AutoChooseSprite();
	}

	void LateUpdate() {
		AutoChooseSprite();
	}

	private void AutoChooseSprite() {
		if (InputGamePadMgr.rewired == null) return;
		// With a filter set, it acts only while the SpriteRenderer shows that sprite.
		if (onlyWhenSpriteIs && sr.sprite != onlyWhenSpriteIs) return;

		Controller joystick = InputGamePadMgr.rewired.controllers.Controllers.FirstOrDefault(c => c.type == ControllerType.Joystick);
		// No joystick gives keyboard; otherwise the first Unity joystick name containing "XBOX
		// One" gives xboxOne, then the Rewired joystick name is checked, and anything unmatched
		// falls back to xbox.
		SetSprite(
			joystick == null ? keyboard : 
			UnityEngine.Input.GetJoystickNames()[0].Contains("XBOX One") ? xboxOne :
			joystick.name.Contains("XInput") ? xbox :
			joystick.name.Contains("DualShock") ? playstation :
			joystick.name.Contains("Switch") ? nintendoSwitch :
			xbox
		);
	}

	private void SetSprite(Sprite s) {
		// A SpriteRenderer takes priority over a UI Image.
		if (sr != null) sr.sprite = s; else
		img.sprite = s;
	}
}

public class Liquid : MonoBehaviour {
}

public class Locomotive : GameActor {

	private AudioSource audioSource;

	override public void ResetActor() { }

	override protected void Start() {
		audioSource = gameObject.AddComponent<AudioSource>();
		GameData.Instance.SoundData.Locomotive.ForceSetup(audioSource);
		// Stopped right after setup so the sound waits for the first trigger; each trigger then
		// toggles it.
		audioSource.Stop();
	}

	public override void OnGenericTriggerEnter() {
		if (audioSource.isPlaying) audioSource.Stop();
		else audioSource.Play();
	}
}

public class MoveTrail : GameActor {

	private ParticleSystem trail;

	override public void ResetActor() {
		if (trail) trail.Clear();
	}

	override protected void Start() {
		base.Start();

		HOTweenComponent hotc = GetComponentInParent<HOTweenComponent>();
		// The trail is added only when the parent tween's first tweener loops forever (a negative
		// loop count).
		if (hotc && hotc.generatedTweeners[0].loops < 0) {
			trail = Instantiate(GD.MoulinData.MoveTrail);
			trail.transform.parent = transform;
			trail.transform.localPosition = Vector3.zero;
			trail.gameObject.AddComponent<ParticleDistanceCuller>();
		}
	}
}

public class PlayFXGroup : MonoBehaviour {
	public float delayRange;

	void Start() {
		PlayFX[] playFX = GetComponentsInChildren<PlayFX>();
		foreach (PlayFX fx in playFX) {
			// Each child effect gets its own random delay between 0 and delayRange.
			fx.delay = UnityEngine.Random.Range(0, delayRange);
		}
	}
}

/// <summary>
/// Pulses its own material between color1 and color2 until triggered, then holds color2.
/// </summary>
public class PulsingColor : GameActor {
	public Color color1;
	public Color color2;

	/// <summary>
	/// Both this default and the per-scene override are 80 units squared (6400).
	/// </summary>
	static float COLOR_SQR_DISTANCE_ACTIVATION = 80f * 80f;

	private Material m;
	private Renderer r;
	private bool destroyed;

	private Coroutine rt;
	private float elapsedTime;

	private void OnEnable() {
		if (rt != null) {
			StopCoroutine(rt);
			rt = null;
		}

		rt = StartCoroutine(OptimizedDistanceActivation());
	}

	private void OnDisable() {
		rt = null;
		StopAllCoroutines();
	}

	IEnumerator OptimizedDistanceActivation() {
		float CUSTOM_ACTIVATION_UPDATE_DISTANCE = COLOR_SQR_DISTANCE_ACTIVATION;
		if (SceneManager.GetActiveScene().name == "A_Boss"
			|| SceneManager.GetActiveScene().name == "B_Boss"
			|| SceneManager.GetActiveScene().name == "C_Boss"
			|| SceneManager.GetActiveScene().name == "A3"
			|| SceneManager.GetActiveScene().name == "C3"
			|| SceneManager.GetActiveScene().name == "C4"
			|| SceneManager.GetActiveScene().name == "C7") CUSTOM_ACTIVATION_UPDATE_DISTANCE = 80f * 80f;

		while (true) {
			if (PlayerController.Instance != null
				&& (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_ACTIVATION_UPDATE_DISTANCE) {
				DEBUG_UPDATE_ENABLED = true;
			}
			else DEBUG_UPDATE_ENABLED = false;
			

			yield return new WaitForSeconds(0.88f);
		}
	}

	bool DEBUG_UPDATE_ENABLED = true;

	void Awake() {
		// Renderer.material returns a per-renderer instance, so the pulse does not tint other
		// objects that share the material.
		m = GetComponent<Renderer>().material;
		r = GetComponent<Renderer>();
	}

	void Update() {
		if (destroyed || !r.enabled || !DEBUG_UPDATE_ENABLED) return;

		elapsedTime += Time.deltaTime * GD.ElectronicTriggerData.ColorPulseSpeed;
		// Lerp clamps t to 0–1, so the negative half of the sine holds color1. For example,
		// elapsedTime 0.25 gives color2, and 0.5 to 1 gives color1. The wrap at 1 makes one cycle
		// last 1/ColorPulseSpeed seconds.
		m.color = Color.Lerp(color1, color2, Mathf.Sin(2 * Mathf.PI * elapsedTime));
		if (elapsedTime > 1) elapsedTime = 0;
	}

	public override void ResetActor() {
		// With NoReset set, a triggered pulse stays fixed after a reset.
		if (!NoReset) destroyed = false;
	}

	public override void OnGenericTriggerEnter() {
		destroyed = true;
		m.color = color2;
	}
}

/// <summary>
/// Scrolls its material's texture offset and eases the speed toward a target speed over
/// accelDuration.
/// </summary>
public class ScrollingBackground : GameActor {
	public Vector2 scrollSpeed = Vector2.zero;
	public float accelDuration = 2;

	private Material material;
	private Vector2 currentScrollSpeed;
	private Vector2 targetSpeed;
	private bool boundToTrigger;
	private Coroutine rt;
	private float elapsedTime;

	/// <summary>
	/// About 253 units, squared.
	/// </summary>
	float SCROLLING_BG_UPDATE_DISTANCE = 64000f;

	float Dt;

	override protected void Start() {
		base.Start();

		Dt = UnityEngine.Random.Range(0.5f, 1f);

		// Backgrounds with these names start no distance check and keep updating everywhere.
		if (
			!name.Contains("Skyland_Nuages") &&
			!name.Contains("Boss2_Train_Rail")
		) {
			if (rt != null) {
				StopCoroutine(rt);
				rt = null;
			}

			rt = StartCoroutine(OptimizedDistanceActivation());
		}

		// A trigger-bound background starts at rest.
		targetSpeed = boundToTrigger ? Vector2.zero : scrollSpeed;
		currentScrollSpeed = targetSpeed;
		material = GetComponent<MeshRenderer>().material;
	}

	bool DEBUG_UPDATE_ENABLED = true;
	IEnumerator OptimizedDistanceActivation() {
		float CUSTOM_SCROLLING_BG_UPDATE_DISTANCE = SCROLLING_BG_UPDATE_DISTANCE;

		while (true) {
			if (PlayerController.Instance != null
				&& (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < CUSTOM_SCROLLING_BG_UPDATE_DISTANCE) {
				DEBUG_UPDATE_ENABLED = true;
			}
			else DEBUG_UPDATE_ENABLED = false;

			yield return new WaitForSeconds(Dt);
		}
	}

	void Update() {
		if (!DEBUG_UPDATE_ENABLED) return;

		if (currentScrollSpeed != targetSpeed) {
			elapsedTime += Time.deltaTime;
			// t grows from 0, so the speed reaches the target exactly once elapsedTime reaches
			// accelDuration. For example, with accelDuration 2 that happens after 2 s.
			currentScrollSpeed = Vector2.Lerp(currentScrollSpeed, targetSpeed, elapsedTime / accelDuration);
		}

		material.mainTextureOffset += currentScrollSpeed * Time.deltaTime;
	}

	public override void OnGenericTriggerInit(Trigger source) {
		boundToTrigger = true;
	}

	public override void OnGenericTriggerEnter() {
		// Toggles the target: any nonzero current speed, including one still speeding up, heads to
		// zero, and a stopped background heads to scrollSpeed.
		targetSpeed = currentScrollSpeed != Vector2.zero ? Vector2.zero : scrollSpeed;
		elapsedTime = 0;
	}

	public override void ResetActor() {
		if (NoReset) return;
		// A reset snaps the speed to its start value without easing.
		targetSpeed = boundToTrigger ? Vector2.zero : scrollSpeed;
		currentScrollSpeed = targetSpeed;
	}
}

/// <summary>
/// Scrolls at a constant speed, with no trigger or distance check.
/// </summary>
public class ScrollingBackgroundMenu : MonoBehaviour {
	public Vector2 scrollSpeed = Vector2.zero;

	private Material material;

	void Start() {
		material = GetComponent<MeshRenderer>().material;
	}

	void Update() {
		material.mainTextureOffset += scrollSpeed * Time.deltaTime;
	}
}

/// <summary>
/// A ticker that builds every letter object once in Start. Update releases one letter every
/// letterDelay at the collider's right edge, moves the released letters left at speed, and hides
/// and requeues each letter that passes the left edge.
/// </summary>
public class ScrollingMessage : GameActor, CheckpointListener {
	public const float LetterHalfWidth_Western = 0.4f;
	public const float LetterHalfWidth_Korean = 0.5f;
	public const float LetterHalfWidth_Other = 0.7f;
	/// <summary>
	/// Blank slots added after each repeat of the text to separate the repeats.
	/// </summary>
	public const int IterationSpaces = 2;

	/// <summary>
	/// About 89 units, squared.
	/// </summary>
	static float LETTERS_SQR_DISTANCE_ACTIVATION = 8000f;

	public string text;
	public LocalizedString localisedText;
	public int iterations = 2;
	public Color textColor = Color.green;
	public float speed;
	public List<Sprite> spriteList;

	private Transform[] letters;
	private Vector3 movingVector = Vector3.left;
	private float letterDelay;
	private Vector3 letterStartPos;
	private Vector3 letterEndPos;
	private bool started;
	private bool startOnTrigger;
	private bool distanceEnabled;

	private Coroutine rt;

	private Queue<int> movingIndices;
	private Queue<int> waitingIndices;
	private float elapsedTime;

	private void OnEnable() {
		if (rt != null) {
			StopCoroutine(rt);
			rt = null;
		}

		rt = StartCoroutine(OptimizedDistanceActivation());
	}

	private void OnDisable() {
		rt = null;
		StopAllCoroutines();
	}

	IEnumerator OptimizedDistanceActivation() {
		while (true) {
			distanceEnabled = PlayerController.Instance != null && (transform.position - PlayerController.Instance.transform.position).sqrMagnitude < LETTERS_SQR_DISTANCE_ACTIVATION;
			yield return null;
		}
	}

	override public void ResetActor() {
		// With NoReset set, started keeps its value across a reset; the letters are still returned
		// to the start.
		if (!NoReset) started = !startOnTrigger;

		waitingIndices.Clear();
		movingIndices.Clear();
		elapsedTime = 0;
		for (int i = 0; i < letters.Length; i++) {
			waitingIndices.Enqueue(i);
			letters[i].localPosition = letterStartPos;
			letters[i].gameObject.SetActive(false);
		}
	}

	override protected void Start() {
		base.Start();

		Collider col = GetComponent<Collider>();
		float letterHalfWidth = LanguageMgr.GetLangEnum() == GameLanguages.Chinese || LanguageMgr.GetLangEnum() == GameLanguages.Japanese ? LetterHalfWidth_Other : LanguageMgr.GetLangEnum() == GameLanguages.Korean ? LetterHalfWidth_Korean : LetterHalfWidth_Western;
		// A letter's width divided by speed, so letters follow each other with no gap. For
		// example, a Western width of 0.8 at speed 4 gives 0.2 s.
		letterDelay = ((letterHalfWidth * 2) / speed);
		// Letters start just outside the right edge at the collider's center height; only the x of
		// letterEndPos is used.
		letterStartPos = new Vector3(col.bounds.max.x + letterHalfWidth, col.bounds.center.y, 0) - transform.position;
		letterEndPos = new Vector3(col.bounds.min.x - letterHalfWidth, 0, 0) - transform.position;
		int sl = transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerID;
		int o = transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder + 1;

		// A non-empty localized string replaces the inspector text.
		if (localisedText.GetString() != string.Empty) text = localisedText.GetString();

		// Text is split on '|'; numeric parts become sprites from spriteList, inserted as '#'
		// placeholders; once split, a literal '#' also consumes a sprite, while text with no '|'
		// shows '#' as a letter.
		string[] splitText = text.Split('|');
		List<Sprite> splitSprites = null;

		if (splitText.Length != 1) {
			text = string.Empty;
			splitSprites = new List<Sprite>();

			int spriteID;

			for (int i = 0; i < splitText.Length; i++) {
				// Example: "Press |0| to jump" splits into three parts; "0" adds spriteList[0],
				// and the text becomes "Press # to jump".
				if (int.TryParse(splitText[i], out spriteID))
					splitSprites.Add(spriteList[spriteID]);
				else if (i != splitText.Length - 1)
					text += splitText[i] + "#";
				else
					text += splitText[i];
			}
		}

		// Example: 10 characters and 2 iterations give 12 slots per iteration and 24 objects.
		int letterCount = text.Length + IterationSpaces;
		letters = new Transform[letterCount * iterations];
		movingIndices = new Queue<int>();
		waitingIndices = new Queue<int>(letterCount * iterations);
		int spriteIndex = 0;
		for (int i = 0; i < iterations; i++) {
			for (int j = 0; j < letterCount; j++) {
				int index = j + (i * letterCount);
				Transform letterTransform;
				if (j > text.Length - 1 || text[j] != '#' || splitSprites == null) {
					letterTransform = Instantiate(GD.PrefabScrollingLetter).transform;
					// Slots past the end of the text become spaces.
					letterTransform.GetComponent<TextMesh>().text = j < text.Length ? string.Empty + text[j] : " ";
					letterTransform.GetComponent<TextMesh>().color = textColor;
					letterTransform.GetComponent<MeshRenderer>().sortingLayerID = sl;
					letterTransform.GetComponent<MeshRenderer>().sortingOrder = o;
				}
				else {
					letterTransform = Instantiate(GD.PrefabScrollingSprite).transform;
					letterTransform.GetComponent<SpriteRenderer>().sprite = splitSprites[spriteIndex];
					spriteIndex++;
				}

				letterTransform.parent = transform;
				letterTransform.localPosition = letterStartPos;
				letterTransform.gameObject.SetActive(false);
				letters[index] = letterTransform;
				waitingIndices.Enqueue(index);
			}
		}
		// Registers for OnCheckpoint.
		Checkpoint.Register(this);
		if (!startOnTrigger) started = true;
	}

	void Update() {
		// Any nonzero LockControl pauses the ticker.
		if (!started || GameManager.LockControl != 0 || !distanceEnabled) return;

		elapsedTime += Time.deltaTime;
		if (elapsedTime >= letterDelay) {
			if (waitingIndices.Count != 0) {
				int idx = waitingIndices.Dequeue();
				movingIndices.Enqueue(idx);
				letters[idx].gameObject.SetActive(true);
			}
			elapsedTime = 0;
		}

		Transform t;
		bool restart = false;
		foreach (int i in movingIndices) {
			t = letters[i];
			t.localPosition += movingVector * speed * Time.deltaTime;
			if (t.localPosition.x < letterEndPos.x) {
				t.localPosition = letterStartPos;
				t.gameObject.SetActive(false);
				restart = true;
			}
		}
		// Letters leave the left edge in release order, so the letter at the head of movingIndices
		// is the one that wrapped.
		if (restart) waitingIndices.Enqueue(movingIndices.Dequeue());
	}

	public override void OnGenericTriggerInit(Trigger source) {
		startOnTrigger = true;
	}

	public override void OnGenericTriggerEnter() {
		// A second trigger stops the ticker and hides every letter renderer.
		if (!started) started = true;
		else {
			started = false;
			foreach (Transform t in letters) {
				t.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public void OnCheckpoint(Checkpoint checkpoint) {
		// A ticker already running at a checkpoint sets NoReset, so it keeps running after a
		// respawn.
		if (started) NoReset = true;
	}
}
