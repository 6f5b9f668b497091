using UnityEngine;

public class Molotov : MonoBehaviour {
		
	public GameObject molotovParticleEmitterPrefab;
	public GameObject molotovWickParticleEmitterPrefab;
	
	private Vector3 velocity;
	private GameObject wickEmitter;
	
	private void Start() {
		wickEmitter = (GameObject) Instantiate(molotovWickParticleEmitterPrefab);
	}
	
	private void Update() {
		// Hitting ground level flattens the bottle onto y = 0 and explodes it there, taking the
		// wick effect with it.
		if (transform.position.y <= 0) {
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			Explode();
			Destroy(gameObject);
			Destroy(wickEmitter);
		}
		else {
			// The bottle stays still until SetTargetPoint gives it a velocity.
			if (velocity != Vector3.zero) {
				velocity.y -= 9.8f * Time.deltaTime;
				transform.position = new Vector3(transform.position.x + velocity.x * Time.deltaTime, transform.position.y + velocity.y * Time.deltaTime, transform.position.z + velocity.z * Time.deltaTime);
				transform.RotateAround(transform.position, Camera.mainCamera.transform.forward, 300 * Time.deltaTime);
			}
			wickEmitter.transform.position = transform.position + transform.up * 0.1f;
		}
	}
	
	/// <summary>
	/// Solves the launch angle for range x on flat ground at speed v; with no real root, v grows
	/// 1.5x per try (6, 9, 13.5...).
	/// </summary>
	public void SetTargetPoint(Vector3 targetPoint) {
		Vector3 trajectory = targetPoint - transform.position;
		trajectory.y = 0;
		
		float x = trajectory.magnitude;
		float v = 6;
		// Starting below -pi forces at least one pass.
		float theta = -Mathf.PI * 2;
		
		int attemptCount = 0;
		while (theta < -Mathf.PI || float.IsNaN(theta)) {
			float vSquared = v * v;
			float vToTheFourth = v * v * v * v;
			float gravity = -9.8f;
			
			// gravity is negative, so the angles come out negative; the one with the larger
			// magnitude is kept.
			float secondSolution = Mathf.Atan((vSquared + Mathf.Sqrt(vToTheFourth - gravity * (gravity * x * x))) / (gravity * x));
			float firstSolution = Mathf.Atan((vSquared - Mathf.Sqrt(vToTheFourth - gravity * (gravity * x * x))) / (gravity * x));
		
			theta = Mathf.Abs(firstSolution) > Mathf.Abs(secondSolution) ? firstSolution : secondSolution;
			if (float.IsNaN(theta)) {
				v *= 1.5f;
				// After 8 failed tries, -pi/2 is used.
				if (++attemptCount == 8) {
					// 8 tries is enough, let's just set theta to pi/2
					theta = -Mathf.PI / 2;
				}
			}
		}
		
		theta = Mathf.Rad2Deg * theta;
		
		Vector3 directionTrajectory = trajectory.normalized;
		Quaternion perpendicularRotation = Quaternion.AngleAxis(90, Vector3.up);
		Vector3 perpendicularDirectionTrajectory = perpendicularRotation * directionTrajectory;
		// Rotates the flat direction about its horizontal perpendicular to tilt it by theta.
		Quaternion throwingAngleRotation = Quaternion.AngleAxis(theta, perpendicularDirectionTrajectory);
		velocity = throwingAngleRotation * directionTrajectory;
		velocity *= v;
	}
	
	private void Explode() {
		
		Globals.Instance.PlayMolotovExplodeClip();
		
		Instantiate(molotovParticleEmitterPrefab, transform.position, Quaternion.identity);
		
		foreach (Zombie zombie in DefenseModeGlobals.Instance.Zombies) {
			Vector3 positionComparator = zombie.transform.position - transform.position;
			positionComparator.y = 0;
			// Range is measured in the horizontal plane; height is ignored.
			if (positionComparator.sqrMagnitude <= 25) { // i.e. within 5 units
				
				RaycastHit hit = new RaycastHit();
				
				Vector3 targetPoint = zombie.transform.position;
				targetPoint.y = zombie.targetHeight;
				Vector3 direction = targetPoint - transform.position;
				float distance = direction.magnitude;
				direction = direction.normalized;
				
				// doing obstacle layer is because obstacles are taller than tall,
				// which means if not masked, the unit may appear to be inside an obstacle,
				// which can sometimes happen under very low framerates. else any collision
				// detection mask will have to do
				
				Ray ray = new Ray(transform.position, direction);
				// The obstacle layer is the one obstacle node colliders are set to;
				// anything on it between the blast and the zombie's target height stops the burn.
				if (!Physics.Raycast(ray, out hit, distance, DefenseModeGlobals.LayerMaskObstacle)) {
					zombie.isBurning = true;
				}
				
			}
		}
	}
}
