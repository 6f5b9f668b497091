using UnityEngine;
using System.Collections;

/// <summary>
/// Grid of numberOfNodesX by numberOfNodesZ cells stored row by row (index = z * numberOfNodesX +
/// x). Cell coordinates are world position divided by nodeSize. Requests are queued and answered
/// one per frame.
/// </summary>
public class Pathfinder : MonoBehaviour {

	public delegate void PathHandler (ArrayList path);

	public float originX;
	public float originZ;

	public int numberOfNodesX;
	public int numberOfNodesZ;
	public bool drawDebugAids;
	private int numberOfNodes;
	public float nodeSize;
	public float nodeSizeSquared;

	public LayerMask obstacleLayers;
	public LayerMask voidLayers;

	private ArrayList pendingRequests = new ArrayList();
	
	private Hashtable cachedResults = new Hashtable();

	private PriorityQueue openSet;
	public PathNode[] nodes;

	public bool forcedDirty = false;
	private bool isDirty = false;
	private PathNode goalNode;
	private PathNode startNode;
	private int goalGridX;
	private int goalGridZ;

	public void	Start() {
		nodeSizeSquared = nodeSize * nodeSize;
		numberOfNodes = numberOfNodesX * numberOfNodesZ;
		
		// Nodes are built in the first LateUpdate, not here, so nodes stays null until then.
		isDirty = true;
	}
	
	public bool IsValidNodePos(Vector3 pos) {
		int x = (int)(pos.x / nodeSize);
		int z = (int)(pos.z / nodeSize);

		// The int cast truncates toward zero, so the lower bounds are tested on the position.
		return pos.x >= 0 && pos.z >= 0 &&
				x < numberOfNodesX &&
				z < numberOfNodesZ;
	}

	// Makes the node under a zombie generator walkable so the AI always has somewhere to walk to
	public void RegisterZombieGenerator(ZombieGenerator zombieGenerator) {
		// Before the first build this call does nothing. Cost 1 replaces any obstacle or void cost
		// under the generator.
		if (nodes != null && nodes.Length > 0) {
			PathNode node = GetNodeAtPosition(zombieGenerator.transform.position);
			node.nodeCost = 1;
		}
	}
	
	public void Update() {
		
		if (forcedDirty) {
			DirtyNodes();
			forcedDirty = false;
		}

		// Requests wait for the nodes that the first LateUpdate builds.
		if (pendingRequests.Count > 0 && nodes != null) {
			// Process one request per frame
			CalcPath((PathRequest)pendingRequests[0]);
			pendingRequests.RemoveAt(0);
		}
		
		
		if (drawDebugAids && nodes != null) {
			foreach (PathNode node in nodes) {
				if (node.nodeCost > 1) {
					Debug.DrawLine(node.Position, new Vector3(node.Position.x, 1, node.Position.z), Color.black);
				} else {
					Debug.DrawLine(node.Position, new Vector3(node.Position.x, 1, node.Position.z), Color.grey);
				}
			}
			
			if (startNode != null) {
				Debug.DrawLine(startNode.Position, new Vector3(startNode.Position.x, 1, startNode.Position.z), Color.green);
			}
			
			if (goalNode != null) {
				Debug.DrawLine(goalNode.Position, new Vector3(goalNode.Position.x, 1, goalNode.Position.z), Color.red);
			}
		}
	}
	
	public int NumberOfNodes {
		get {
			return numberOfNodes;
		}
	}
	
	public void LateUpdate() {
		
		
		// Rebuilding waits while a level loads. Cached paths were computed with the old costs, so
		// every rebuild drops them.
		if (isDirty && !Application.isLoadingLevel) {
			
			// Nodes are dirty, update them
			UpdateNodes();
			
			// Reset dirty flag
			isDirty = false;
			
			cachedResults.Clear();
			
			DefenseModeGlobals.Instance.HandleAStarUpdated();
		}
	}
	
	public void DirtyNodes() {
		isDirty = true;
	}
	
	private void UpdateNodes() {
		
		// Nodes are reallocated only when the grid size changed. Otherwise the existing nodes just
		// recompute their cost.
		if (nodes == null || nodes.Length != numberOfNodesX * numberOfNodesZ) {
			
			// Allocate nodes
			nodes = new PathNode[numberOfNodesX * numberOfNodesZ];
			
			for (int i = 0; i < numberOfNodesX * numberOfNodesZ; i++) {
				nodes[i] = new PathNode(this, i);
			}
		}
		
		// Update node costs
		foreach (PathNode node in nodes) {
			node.UpdateCost();
		}

		// The player cannot walk to every zombie generator. Make sure these nodes
		// are walkable to give the AI somewhere to walk to.
		if (!Application.isEditor) {
			// NOTE: The editor doesn't have access to DefenseModeGlobals, dont waste your time
			// trying to stop it from throwing an error.
			foreach (ZombieGenerator zombieGenerator in DefenseModeGlobals.Instance.ZombieGenerators) {
				RegisterZombieGenerator(zombieGenerator);
			}
		}
		
	}

	
	
	public PathNode GoalNode {
		get {
			return goalNode;
		}
	}
	
	public int GoalGridX {
		get {
			return goalGridX;
		}
	}
	
	public int GoalGridZ {
		get {
			return goalGridZ;
		}
	}
	
	public PathNode GetNodeAtPosition(Vector3 pos) {
		// Example: nodeSize 2 and pos (5, 0, 3) give x 2, z 1 and index numberOfNodesX + 2. An x
		// past the last column lands in the next row.
		int x = (int)(pos.x / nodeSize);
		int z = (int)(pos.z / nodeSize);
		return nodes[z * numberOfNodesX + x];
	}
	
	public void CalcPath(Vector3 start, Vector3 end, PathHandler pathHandler, bool ignoreObstacles) {
		// The handler is not called here. It runs from a later Update, one queued request per
		// frame, in arrival order.
		pendingRequests.Add(new PathRequest(start, end, pathHandler, ignoreObstacles));
	}
	
	public void CalcPath(PathRequest request) {
		
		if (cachedResults.ContainsKey(request)) {
			
			// This is a shallow copy. The handler gets its own list, but the PathResultNode
			// objects are shared with the cache.
			ArrayList reversedPath = (ArrayList) cachedResults[request];
			ArrayList path = new ArrayList();
			
			foreach (PathResultNode pathNode in reversedPath) {
				path.Add(pathNode);
			}
			
			request.handler(path);
			
			return;
		}
		
		// Reset node state
		foreach (PathNode resetNode in nodes) {
			// Search state lives on the shared nodes, so every search has to clear it first.
			resetNode.isOpen = resetNode.isClosed = false;
			resetNode.g = 0;
			resetNode.parentNode = null;
			
		}
		
		int startX = (int) (request.startPos.x / nodeSize);
		int startZ = (int) (request.startPos.z / nodeSize);
		
		startNode = nodes[startZ * numberOfNodesX + startX];
		
		goalGridX = (int) (request.endPos.x / nodeSize);
		goalGridZ = (int) (request.endPos.z / nodeSize);
				
		goalNode = nodes[goalGridZ * numberOfNodesX + goalGridX];
				
		bool earlyOut = false;
		
		// When start and goal are the same cell, the result is just the goal node.
		if (startNode == goalNode) {
			
			// Early out
			ArrayList nodePath = new ArrayList();
			nodePath.Add(goalNode);
			
			ArrayList straightPath = new ArrayList();
			
			CalcStraightPaths(nodePath, straightPath);
			
			// Here and below, the handler receives the same list object that is stored in the
			// cache.
			cachedResults[request] = straightPath;
			
			request.handler(straightPath);
			
			return;
		}
		
		// Begins algorithm
		openSet = new PriorityQueue();
		
		startNode.g = 0;
		openSet.Enqueue(startNode);
		int numTries = 0;
		
		PathNode node = null;
		
		// Core algorithm
		while (node != goalNode) {
			// Once the cap is hit, node is not the goal. The result is then an empty path, and an
			// error is logged.
			if (++numTries >= 10000) {
				Debug.LogError("Bailing out of infinite path finding");
				break;
			}
			
			node = openSet.Dequeue();
			
			// The open set ran out without reaching the goal.
			if (node == null) {
				// No path found, fall back to a path to just the goal node
				ArrayList nodePath = new ArrayList();
				nodePath.Add(goalNode);
				
				ArrayList straightPath = new ArrayList();
				
				CalcStraightPaths(nodePath, straightPath);
				
				cachedResults[request] = straightPath;
				
				request.handler(straightPath);
				
				earlyOut = true;
				
				break;
			}
			
			node.isClosed = true;
			
			foreach (PathNode neighbor in node.Neighbors) {
				
				// No node is ever skipped. Voids cost 100000 and obstacles 10000, so a path can
				// still cross them when nothing cheaper exists.
				float gScore = node.g + node.CalcMovementCost(neighbor, request.ignoreObstacles);

				// Priority is computed from g at each comparison. A queued node must therefore be
				// removed before its g changes, and is then enqueued again below.
				if (neighbor.isOpen && gScore < neighbor.g) {
					openSet.Remove(neighbor);
					neighbor.isOpen = false;
				}
				
				// A closed node that gains a cheaper route is reopened and searched again.
				if (neighbor.isClosed && gScore < neighbor.g) {
					neighbor.isClosed = false;
				}
				
				if (!neighbor.isOpen && !neighbor.isClosed) {
					// Need to check these conditions because nodes can be in the open/close queue
					// even if not evaluated
					
					// Relax
					neighbor.g = gScore;
					neighbor.isOpen = true;
					neighbor.isClosed = false;
					
					// Add to queue to be searched during core algorithm
					openSet.Enqueue(neighbor);
					
					// Parent node allows us to reconstruct path when we reach search node
					neighbor.parentNode = node;
				}
			}
		}
		
		if (!earlyOut) {
			ArrayList reversedPath = new ArrayList();
			
			if (node == goalNode) {
				
				ArrayList tmpList = new ArrayList();
				
				// Built Wrong path (goal to start), reverse it
				for (PathNode tmpNode = goalNode; tmpNode != startNode && tmpNode != null; tmpNode = tmpNode.parentNode) {
					tmpList.Add(tmpNode);
				}
				tmpList.Add(startNode);
				
				for (int i = tmpList.Count - 1; i >= 0; i--) {
					reversedPath.Add(tmpList[i]);
				}

			} else {
				Debug.LogError("No path found from " + request.startPos + " to " + request.endPos);
			}
			
			ArrayList straightSplinedPath = new ArrayList();
			
			CalcStraightPaths(reversedPath, straightSplinedPath);
			
			cachedResults[request] = straightSplinedPath;
			
			request.handler(straightSplinedPath);
		}
	}

	
	/// <summary>
	/// Detects straight segments by checking if adjacent nodes are collinear.
	/// </summary>
	/// <param name="path">
	/// A list of nodes in the path
	/// </param>
	/// <param name="resultPath">
	/// A side-effect list of nodes that are identified as straight lines in the set path
	/// </param>
	private void CalcStraightPaths(ArrayList path, ArrayList resultPath) {
		
		foreach (PathNode node in path) {
			resultPath.Add(new PathResultNode(node));
		}
				
		// The first and last nodes are never tested, so they keep isStraight false.
		for (int i = 1; i < resultPath.Count - 1; i++) {
			((PathResultNode)resultPath[i]).isStraight =
				AreCollinear(((PathResultNode)resultPath[i-1]).position,
				             ((PathResultNode)resultPath[i  ]).position,
				             ((PathResultNode)resultPath[i+1]).position);
		}
		
		
	}
	
	private bool AreCollinear(Vector3 pos1, Vector3 pos2, Vector3 pos3) {
		bool areCollinear = false;
		
		// This is twice the signed triangle area in the XZ plane; y is ignored. Example: (0,0),
		// (1,1), (2,2) gives 0*(1-2) + 1*(2-0) + 2*(0-1) = 0, so the points are collinear.
		float det_1 = (pos1.x * (pos2.z - pos3.z)) + 
					  (pos2.x * (pos3.z - pos1.z)) + 
					  (pos3.x * (pos1.z - pos2.z));
		
		areCollinear = Mathf.Abs(det_1) < 0.0001f;
		
		return areCollinear;
	}
}

/// <summary>
/// A single cell of the pathfinding grid, with its movement cost and search state.
/// </summary>
public class PathNode : System.IComparable {
	
	/// <summary>
	/// Void cells get ImpassableCost, obstacle cells get ObstacleCost and free cells get 1 (see
	/// UpdateCost).
	/// </summary>
	public const float ImpassableCost = 100000.0f;
	public const float ObstacleCost = 10000.0f;
	
	/// <summary>
	/// Movement cost accumulated from the start node during the current search.
	/// </summary>
	public float g;
	public float nodeCost;
	
	public PathNode parentNode;
	
	public bool isOpen = false;
	public bool isClosed = false;
	
	private Pathfinder pathfinder;
	public int index;
	
	private Vector3 position;
	
	private static readonly float diagonalFactor = Mathf.Sqrt(2);
	
	public PathNode(Pathfinder pathfinder, int index) {
		this.pathfinder = pathfinder;
		this.index = index;
		// Example: numberOfNodesX 10 and index 23 give gridX 3 and gridZ 2.
		int gridX = index % pathfinder.numberOfNodesX;
		int gridZ = index / pathfinder.numberOfNodesX;
		
		// Center in pos
		position.x = (gridX * pathfinder.nodeSize) + pathfinder.nodeSize * 0.5f;
		position.z = (gridZ * pathfinder.nodeSize) + pathfinder.nodeSize * 0.5f;
		position.y = 0;
	}
	
	public float CalcMovementCost(PathNode to, bool ignoreObstacles) {
			
		bool isDiagonal = (GridX != to.GridX && GridZ != to.GridZ);
			
		float movementCost = to.nodeCost;
		
		// Ignoring obstacles makes obstacle cells cost 1. The threshold 99999 lies between
		// ObstacleCost and ImpassableCost, so voids keep their cost.
		if (ignoreObstacles && movementCost < 99999.0f) {
			movementCost = 1;
		}
				
		if (isDiagonal)
			movementCost *= diagonalFactor;

		return movementCost;
	}
	
	public System.Collections.IEnumerable Neighbors {
		get {
			// The offsets walk around the eight surrounding cells. South is +numberOfNodesX,
			// followed by SE, E, NE, N, NW, W and SW. The first and last columns have no cells to
			// their west and east: the index there would wrap to the other end of a row.
			bool hasEast = GridX < pathfinder.numberOfNodesX - 1;
			bool hasWest = GridX > 0;
			int neighborIndex = index + pathfinder.numberOfNodesX;
			
			// "South"
			if (neighborIndex < pathfinder.NumberOfNodes) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex++;

			// "Southeast"
			if (hasEast && neighborIndex < pathfinder.NumberOfNodes) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex -= pathfinder.numberOfNodesX;

			// "East"
			if (hasEast && neighborIndex < pathfinder.NumberOfNodes) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex-=pathfinder.numberOfNodesX;

			// "Northeast"
			if (hasEast && neighborIndex >= 0) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex--;

			// "North"
			if (neighborIndex >= 0) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex--;

			// "Northwest"
			if (hasWest && neighborIndex >= 0) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex+=pathfinder.numberOfNodesX;

			// "West"
			if (hasWest && neighborIndex >= 0) {
				yield return pathfinder.nodes[neighborIndex];
			}
			
			neighborIndex+=pathfinder.numberOfNodesX;

			// "Southwest"
			if (hasWest && neighborIndex < pathfinder.NumberOfNodes) {
				yield return pathfinder.nodes[neighborIndex];
			}
		}
	}
	
	public int GridX {
		get {
			return index % pathfinder.numberOfNodesX;
		}
	}
	
	public int GridZ {
		get {
			return index / pathfinder.numberOfNodesX;
		}
	}
	
	public float CalcFCost() {
		
		// Super cover distance: Counts diagonals as one jump :)
		// Dx, Dy, and Ds stand for delta X, delta Y, and delta diagonal
		float Dx = Mathf.Abs(GridX - pathfinder.GoalGridX);
		// Dy measures distance along the Z axis.
		float Dy = Mathf.Abs(GridZ - pathfinder.GoalGridZ);
		
		float Ds = Mathf.Min(Mathf.Abs(GridX - pathfinder.GoalGridX),
				  			  Mathf.Abs(GridZ - pathfinder.GoalGridZ));
		
		
		float h = Dx + Dy;
		
		
		
		// This equals max(Dx, Dy). Example: Dx 3 and Dy 1 give Ds 1, h 4 and 1 + (4 - 2) = 3.
		// Scaled by 0.0001, it only breaks ties between similar g values.
		float addedCost = (1 * Ds) + 
						(1 * (h - 2 * Ds));
		return g + addedCost * .0001f;
	}
	
	public Vector3 Position {
		get {
			return position;
		}
	}
	
	public void UpdateCost() {
		// Void is tested first and takes precedence over obstacle. A radius of 0.61 * nodeSize
		// reaches past the cell's edge midpoints (0.5) but not its corners (about 0.71). Obstacles
		// must come within 0.4.
		if (Physics.CheckSphere(position, pathfinder.nodeSize * 0.61f, pathfinder.voidLayers)) {
			nodeCost = ImpassableCost;
		} else if (Physics.CheckSphere(position, pathfinder.nodeSize * 0.4f, pathfinder.obstacleLayers)) {
			nodeCost = ObstacleCost;
		} else {
			nodeCost = 1;
		}
	}
	
	public override string ToString ()
	{
		return "Index [" + index + "] Hash[" + GetHashCode() + "]";
	}

	#region IComparable implementation
	public int CompareTo (object obj)
	{
		// Recomputed on every comparison, so the result depends on the node's current g and the
		// current goal.
		return CalcFCost().CompareTo(((PathNode)obj).CalcFCost());
	}
	#endregion
}

public class PathResultNode {
	public Vector3 position;
	public bool isStraight;
	public bool isObstacle;
	
	public PathResultNode(PathNode node) {
		position = node.Position;
		// True for obstacle and void cells, whether or not the search ignored obstacles.
		isObstacle = (node.nodeCost > 2);
	}
	
	public PathResultNode(Vector3 position) {
		this.position = position;
	}
	
	public PathResultNode() {
	}
};

/// <summary>
/// Used as the cache key. Endpoints are rounded and y is forced to 0, so nearby requests share one
/// cached result.
/// </summary>
public class PathRequest {
	public Pathfinder.PathHandler handler;
	public Vector3 startPos;
	public Vector3 endPos;
	public bool ignoreObstacles;
	
	public PathRequest(Vector3 startPos, Vector3 endPos, Pathfinder.PathHandler pathHandler, bool ignoreObstacles) {
		this.handler = pathHandler;
		
		// Round to node
		this.startPos.x = DefenseModeGlobals.Instance.RoundToNode(startPos.x);
		this.startPos.z = DefenseModeGlobals.Instance.RoundToNode(startPos.z);
		this.endPos.x = DefenseModeGlobals.Instance.RoundToNode(endPos.x);
		this.endPos.z = DefenseModeGlobals.Instance.RoundToNode(endPos.z);
		this.startPos.y = this.endPos.y = 0;
		
		this.ignoreObstacles = ignoreObstacles;
	}

	#region IEquatable implementation
	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		
		PathRequest pathRequest = obj as PathRequest;
		if ((object)pathRequest == null) {
			return false;
		}
		
		// The handler is not compared, so a cached result goes to whichever handler asks. Unity's
		// Vector3 == is an approximate comparison.
		return pathRequest.startPos == startPos &&
			pathRequest.endPos == endPos &&
			pathRequest.ignoreObstacles == ignoreObstacles;
	}
	
	public bool Equals (PathRequest other)
	{
		if ((object)other == null) {
			return false;
		}
		
		return other.startPos == startPos &&
			other.endPos == endPos &&
			other.ignoreObstacles == ignoreObstacles;
	}
	#endregion

	public override int GetHashCode ()
	{
		// Only the start position is hashed, so equal requests always hash equally. Example: start
		// (3, 0, 5) gives 305.
		return (int)(startPos.x * 100 + startPos.y * 10 + startPos.z);
	}
}
