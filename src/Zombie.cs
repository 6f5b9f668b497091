using UnityEngine;
using System.Collections;

/// <summary>
/// A zombie of the night. It picks a spongecake or a survivor, walks the pathfinder's path there
/// (faster on a harder difficulty), hits any sandbag the path runs through until it breaks, then
/// hits the survivor or eats the cake. It burns once a molotov catches it.
/// </summary>
public class Zombie : MonoBehaviour {
	public float targetHeight = 0.8f;
	public bool isBurning = false;
	public int hitPoints = 100;
	public float speed = 1f;
	public float attackRange = 1f;
	public int attackDamage = 10;
	public float attackPeriod = 1f;
	public float burnDamagePerSecond = 25f;
	
	private GameObject target;
	private ArrayList path;
	private int pathIndex;
	private bool isWaitingForPath;
	private Obstacle obstacleInWay;
	private float nextAttackTime;
	private float burnDamage;
	private bool isDead = false;
	private bool isCounted = false;
	private BillboardAnimationManager animationManager;
	private Biped biped;
	
	public bool IsSeekingSpongecake {
		get { return target != null && target.GetComponent(typeof(Spongecake)) != null; }
	}
	
	/// <summary>
	/// int.MaxValue until the zombie has a path.
	/// </summary>
	public int NodesRemainingToGoal {
		get { return path == null ? int.MaxValue : path.Count - pathIndex; }
	}
	
	public void Start() {
		animationManager = (BillboardAnimationManager)GetComponent(typeof(BillboardAnimationManager));
		biped = (Biped)GetComponent(typeof(Biped));
		DefenseModeGlobals.Instance.RegisterZombie(this);
		PickTarget();
	}
	
	public void Update() {
		if (isDead) {
			// A death is counted on the frame after it, so that whatever dealt the blow can go on
			// walking the list of zombies.
			if (!isCounted) {
				isCounted = true;
				DefenseModeGlobals.Instance.UnregisterZombie(this);
				Globals.Instance.HandleZombieKilled(this);
			}
			return;
		}
		if (isBurning) {
			Globals.Instance.IsFire = true;
			burnDamage += burnDamagePerSecond * Time.deltaTime;
			if (burnDamage >= 1f) {
				int damage = (int)burnDamage;
				burnDamage -= damage;
				TakeDamage(damage);
				if (isDead) {
					return;
				}
			}
		}
		
		if (target == null || !Globals.Instance.IsAlive(target)) {
			PickTarget();
		}
		if (target == null) {
			// No survivor is left to go for.
			animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Standing;
		}
		else if (obstacleInWay != null) {
			Attack();
		}
		else if (IsInReach(target.transform.position)) {
			Attack();
		}
		else if (!isWaitingForPath) {
			Walk();
		}
	}
	
	private void PickTarget() {
		target = DefenseModeGlobals.Instance.FindRandomTarget();
		path = null;
		if (target != null) {
			RequestPath();
		}
	}
	
	private void RequestPath() {
		isWaitingForPath = true;
		DefenseModeGlobals.Instance.Pathfinder.CalcPath(transform.position, target.transform.position, HandlePathCalculated, false);
	}
	
	private void HandlePathCalculated(ArrayList pathNodes) {
		path = pathNodes;
		pathIndex = 0;
		isWaitingForPath = false;
	}
	
	private bool IsInReach(Vector3 position) {
		Vector3 offset = position - transform.position;
		offset.y = 0;
		return offset.sqrMagnitude <= attackRange * attackRange;
	}
	
	/// <summary>
	/// Walks to the next node of the path. A node that holds a sandbag stops the zombie at the
	/// sandbag, which it hits until it breaks.
	/// </summary>
	private void Walk() {
		if (path == null || pathIndex >= path.Count) {
			RequestPath();
			return;
		}
		PathResultNode node = (PathResultNode)path[pathIndex];
		Vector3 nodePosition = new Vector3(node.position.x, transform.position.y, node.position.z);
		if (node.isObstacle && IsInReach(nodePosition)) {
			Collider[] colliders = Physics.OverlapSphere(node.position, DefenseModeGlobals.Instance.Pathfinder.nodeSize * 0.4f, DefenseModeGlobals.LayerMaskObstacle);
			foreach (Collider c in colliders) {
				NodeCollider nodeCollider = (NodeCollider)c.GetComponent(typeof(NodeCollider));
				if (nodeCollider != null && nodeCollider.Obstacle != null) {
					obstacleInWay = nodeCollider.Obstacle;
					obstacleInWay.OnObstacleDestroyed += HandleObstacleDestroyed;
					Attack();
					return;
				}
			}
		}
		
		animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Walking;
		Vector3 toNode = nodePosition - transform.position;
		biped.Facing = toNode;
		float step = speed * Globals.Instance.Difficulty * Time.deltaTime;
		if (toNode.magnitude <= step) {
			transform.position = nodePosition;
			pathIndex++;
		}
		else {
			transform.position = transform.position + toNode.normalized * step;
		}
	}
	
	/// <summary>
	/// One blow every attackPeriod: at the sandbag in the way, else at the target.
	/// </summary>
	private void Attack() {
		animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Attacking;
		if (Time.time < nextAttackTime) {
			return;
		}
		nextAttackTime = Time.time + attackPeriod;
		if (obstacleInWay != null) {
			biped.Facing = obstacleInWay.transform.position - transform.position;
			Globals.Instance.PlayZombieAttackObstacleClip();
			obstacleInWay.TakeDamage(attackDamage);
			return;
		}
		biped.Facing = target.transform.position - transform.position;
		Human human = (Human)target.GetComponent(typeof(Human));
		if (human != null) {
			Globals.Instance.PlayZombieAttackHumanClip();
			human.TakeDamage(attackDamage);
		}
		else {
			((Spongecake)target.GetComponent(typeof(Spongecake))).TakeDamage(attackDamage);
		}
	}
	
	private void HandleObstacleDestroyed(Obstacle destroyed) {
		obstacleInWay = null;
		RequestPath();
	}
	
	public void TakeDamage(int damage) {
		if (isDead) {
			return;
		}
		Globals.Instance.PlayZombieHurtClip();
		hitPoints -= damage;
		if (hitPoints <= 0) {
			isDead = true;
			animationManager.CurrentAnimation = BillboardAnimation.AnimationName.Dying;
			Destroy(gameObject, 1f);
		}
	}
}
