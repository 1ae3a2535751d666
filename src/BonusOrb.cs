/*
 * A pooled health orb grows its model from almost zero scale to full size over one second. After a
 * 0.3 s pause it flies from its spawn point to the HealthOrbTarget child of the MainCamera-tagged
 * object, and heals the player when it arrives. It then returns itself to the GUI controller's
 * pool, or just hides its model if no prefab is known. ShowOrb must be called each time to start a
 * flight; Awake finds the player and GUI by tag only once.
 */
using UnityEngine;
using System.Collections;

public class BonusOrb : MonoBehaviour {
	private const float FADE_IN_TIME = 1;

	public GameObject orbModelObject;
	
	GameObject playerObject;
	PlayerHealth playerHealth;
	Transform healthOrbTarget;
	/// <summary>
	/// Amount passed to PlayerHealth.Heal when the orb arrives.
	/// </summary>
	float bonusHealth = 2;

	bool isFlying = false;
	float flyTime;
	float showTime;
	float flyDuration;
	/// <summary>
	/// Units per second. The flight duration is distance / flySpeed, so a target 30 units away
	/// takes 2 s.
	/// </summary>
	float flySpeed = 15;
	Vector3 flySource;
	Transform flyTarget;
	Vector3 sourceDriftTarget;

	float alpha;
	float orbScale = 0.001f;
	float initXScale;
	float initYScale;
	float initZScale;

	GUIController guiController;
	GameObject orbPrefab;

	void Awake () {
		if(orbModelObject != null) {
			initXScale = orbModelObject.transform.localScale.x;
			initYScale = orbModelObject.transform.localScale.y;
			initZScale = orbModelObject.transform.localScale.z;
		}

		GameObject guiObject = GameObject.FindGameObjectWithTag("GUI");
		if(guiObject != null) {
			guiController = guiObject.GetComponent<GUIController>();
		}
		
		playerObject = GameObject.FindGameObjectWithTag("MainCamera");
		if(playerObject != null) {
			playerHealth = playerObject.GetComponent<PlayerHealth>();
			healthOrbTarget = getChildByName(playerObject, "HealthOrbTarget");
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(orbScale < 1) {
			// Mathf.Lerp clamps its factor, so the scale stops at 1 once a full FADE_IN_TIME has
			// passed since showTime.
			orbScale = Mathf.Lerp(0.001f,1,(Time.time - showTime) / FADE_IN_TIME);
			if(orbModelObject != null) { orbModelObject.transform.localScale = new Vector3(initXScale * orbScale, initYScale * orbScale, initZScale * orbScale); }
		}

		if(isFlying) {
			float t = Time.time - flyTime;
			var position = transform.position;
			
			if(t < flyDuration) {
				float lerpIndex = t / flyDuration;
				position = Vector3.Lerp(flySource,flyTarget.position, lerpIndex);
				// The start point itself moves toward sourceDriftTarget every frame, which bends
				// the path. The position still lands on the target's current position because
				// lerpIndex approaches 1.
				flySource = Vector3.Lerp(flySource,sourceDriftTarget, lerpIndex);
			}
			else {
				position = flyTarget.position;
				isFlying = false;
				
				// Add health to the player
				if(playerHealth != null) {
					playerHealth.Heal(bonusHealth);
				}

				// Return to Object Pool
				if(guiController != null && orbPrefab != null) {
					// The pooled prefab is known only after ShowOrb has run; without it, only the
					// model is hidden.
					guiController.RecycleObject(orbPrefab,gameObject);
				}
				
				// Hide Orb
				else if(orbModelObject != null) {
					orbModelObject.SetActive(false);
				}
			}
				
			transform.position = position;
		}
	}

	/// <summary>
	/// Needs orbModelObject and a found HealthOrbTarget; without either, the orb is placed but
	/// never flies or heals.
	/// </summary>
	public void ShowOrb(GameObject orbPrefab, Vector3 sourcePosition) {
		this.orbPrefab = orbPrefab;
		transform.position = sourcePosition;
		showTime = Time.time;

		if(orbModelObject != null) {
			orbModelObject.SetActive(true);
			orbScale = 0.001f;
			orbModelObject.transform.localScale = new Vector3(initXScale * orbScale, initYScale * orbScale, initZScale * orbScale);

			if(healthOrbTarget != null) {
				float distance = Vector3.Distance(transform.position, healthOrbTarget.transform.position);
				StartCoroutine(FlyToPlayer(transform.position, healthOrbTarget, distance / flySpeed));
			}
			else {
				Debug.Log("Target is null");
			}
		}
	}

	IEnumerator FlyToPlayer(Vector3 sourcePosition, Transform target, float duration) {
		yield return new WaitForSeconds(0.3f);
		
		isFlying = true;
		flyDuration = duration;
		flySource = sourcePosition;
		flyTarget = target;
		flyTime = Time.time;
		
		// Add slight drift
		sourceDriftTarget = new Vector3(flySource.x + Random.Range(1.5f,-1.5f), flySource.y + Random.Range(1f,-1f), flySource.z + Random.Range(1.5f,-1.5f));
	}
	
	/// <summary>
	/// Searches the whole hierarchy, the root included, and returns the first exact name match, or
	/// null when there is none.
	/// </summary>
	public Transform getChildByName(GameObject gameObject, string name) {
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform childTransform in transforms) {
			if(childTransform.name.Equals(name)) {
				return childTransform;
			}
		}
		return null;
	}
}
