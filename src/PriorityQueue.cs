using System.Collections;

/// <summary>
/// Open set of the path search. A node's priority can change while it waits (CompareTo reads its g
/// and the current goal each time), so the lowest node is looked for when it is taken out.
/// </summary>
public class PriorityQueue {
	private ArrayList nodes = new ArrayList();
	
	public void Enqueue(PathNode node) {
		nodes.Add(node);
	}
	
	/// <summary>
	/// Takes out the lowest node, or returns null when the queue is empty. Of equal nodes the one
	/// queued first comes out first.
	/// </summary>
	public PathNode Dequeue() {
		if (nodes.Count == 0) {
			return null;
		}
		int lowest = 0;
		for (int i = 1; i < nodes.Count; i++) {
			if (((PathNode)nodes[i]).CompareTo(nodes[lowest]) < 0) {
				lowest = i;
			}
		}
		PathNode node = (PathNode)nodes[lowest];
		nodes.RemoveAt(lowest);
		return node;
	}
	
	public void Remove(PathNode node) {
		nodes.Remove(node);
	}
}
