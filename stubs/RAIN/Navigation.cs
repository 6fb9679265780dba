// Stand-in for the RAIN AI navigation library: only the members that MyAI calls. A rig's navmesh
// covers a box around the rig (its Size), registers itself when the rig wakes, and is asked for
// by point.
using System.Collections.Generic;
using UnityEngine;
using RAIN.Navigation.Graph;
using RAIN.Navigation.NavMesh;

namespace RAIN.Navigation.Graph
{
	public class RAINNavigationGraph
	{
	}

	public class NavMeshPathGraph : RAINNavigationGraph
	{
		public string graphName;
		internal NavMeshRig rig;

		// The point lies within the rig's area, up to maxYOffset above or below it.
		internal bool Holds (Vector3 point, float maxYOffset)
		{
			Vector3 d = point - rig.transform.position, half = rig.NavMesh.Size * 0.5f;
			return Mathf.Abs(d.x) <= half.x && Mathf.Abs(d.z) <= half.z && Mathf.Abs(d.y) <= half.y + maxYOffset;
		}
	}
}

namespace RAIN.Navigation.NavMesh
{
	public class NavMeshRig : MonoBehaviour
	{
		public NavMesh NavMesh = new NavMesh();

		void Awake ()
		{
			NavMesh.graph.rig = this;
			NavMesh.graph.graphName = name;
			NavMesh.RegisterNavigationGraph();
		}
	}

	public class NavMesh
	{
		public float CellSize = 0.2f;
		public Vector3 Size = new Vector3(10, 1, 10);
		internal NavMeshPathGraph graph = new NavMeshPathGraph();

		// Registering again keeps one entry.
		public void RegisterNavigationGraph ()
		{
			List<NavMeshPathGraph> graphs = NavigationManager.Instance.graphs;
			if (!graphs.Contains(graph)) graphs.Add(graph);
		}
	}
}

namespace RAIN.Navigation
{
	public class NavigationManager
	{
		public enum GraphType { NAVMESH }

		public static readonly NavigationManager Instance = new NavigationManager();
		internal List<NavMeshPathGraph> graphs = new List<NavMeshPathGraph>();

		public List<RAINNavigationGraph> GraphForPoint (Vector3 point, float maxYOffset, GraphType graphType, List<string> graphTags)
		{
			return GraphsForPoints(point, point, maxYOffset, graphType, graphTags);
		}

		// The registered graphs that hold both points; a destroyed rig's graph is gone.
		public List<RAINNavigationGraph> GraphsForPoints (Vector3 start, Vector3 end, float maxYOffset, GraphType graphType, List<string> graphTags)
		{
			graphs.RemoveAll(g => !g.rig);
			return graphs.FindAll(g => g.Holds(start, maxYOffset) && g.Holds(end, maxYOffset)).ConvertAll(g => (RAINNavigationGraph)g);
		}
	}
}
