/*
 * At start, asks the RAIN navigation manager for navmesh graphs at the goal and at this object,
 * each with a 1-unit range. It logs their counts and first entries, registers the rig's navmesh
 * graph again, and then queries graphs for both points together.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIN.Navigation.NavMesh;
using RAIN.Navigation.Graph;
using RAIN.Navigation;

public class MyAI : MonoBehaviour
{
	public GameObject navmesh;
	public GameObject waypoints;
	public GameObject obj_goto;
	
	public virtual void Start()
	{
		// hole das NavMesh-Rig und gebe Informationen aus
		NavMeshRig rig = navmesh.GetComponent(typeof(NavMeshRig)) as NavMeshRig;
		print("Cellsize: " + rig.NavMesh.CellSize);
		
		// Graphen abfragen für Ziel- und Startpunkt
		List<RAINNavigationGraph> goalGraphs = NavigationManager.Instance.GraphForPoint(obj_goto.transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
		List<RAINNavigationGraph> startGraphs = NavigationManager.Instance.GraphForPoint(transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
	
		// gib aus welchen Pfad er gefunden hat.
		print("list1.Count: " + goalGraphs.Count);
		print("list2.Count: " + startGraphs.Count);
		// Indexing [0] throws ArgumentOutOfRangeException when a query returns no graphs, which
		// ends Start at this point.
		print("list1[0]: " + goalGraphs[0]);
		print("list2[0]: " + startGraphs[0]);
		// The cast throws InvalidCastException if the first graph is not a NavMeshPathGraph.
		NavMeshPathGraph goalGraph = (NavMeshPathGraph)goalGraphs[0];
		NavMeshPathGraph startGraph = (NavMeshPathGraph)startGraphs[0];
		print("GraphName: " + goalGraph.graphName);
		
		// manuell nochmal registrieren..
		rig.NavMesh.RegisterNavigationGraph();
		
		// hole Pfad von Startpunkt bis Zielpunkt
		List<RAINNavigationGraph> pathGraphs = NavigationManager.Instance.GraphsForPoints(this.transform.position , obj_goto.transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
		print("Path cuont: " + pathGraphs.Count);
		NavMeshPathGraph pathGraph = (NavMeshPathGraph)pathGraphs[0];
	}
	

	public virtual void Update()
	{
	}
}
