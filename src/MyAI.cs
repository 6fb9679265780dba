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
	
	/// <summary>
	/// Only queries RAIN and prints what it finds. The [0] lookups throw if no navmesh graph lies
	/// within 1.0 unit of a point.
	/// </summary>
	public virtual void Start()
	{
		// hole das NavMesh-Rig und gebe Informationen aus
		NavMeshRig rig = navmesh.GetComponent(typeof(NavMeshRig)) as NavMeshRig;
		print("Cellsize: " + rig.NavMesh.CellSize);
		
		// Graphen abfragen für Ziel- und Startpunkt
		List<RAINNavigationGraph> path1 = NavigationManager.Instance.GraphForPoint(obj_goto.transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
		List<RAINNavigationGraph> path2 = NavigationManager.Instance.GraphForPoint(transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
	
		// gib aus welchen Pfad er gefunden hat.
		print("list1.Count: " + path1.Count);
		print("list2.Count: " + path2.Count);
		print("list1[0]: " + path1[0]);
		print("list2[0]: " + path2[0]);
		// The casts need the graphs to be navmesh graphs, which the NAVMESH filter asks for.
		NavMeshPathGraph nmp1 = (NavMeshPathGraph)path1[0];
		NavMeshPathGraph nmp2 = (NavMeshPathGraph)path2[0];
		print("GraphName: " + nmp1.graphName);
		
		// manuell nochmal registrieren..
		rig.NavMesh.RegisterNavigationGraph();
		
		// hole Pfad von Startpunkt bis Zielpunkt
		List<RAINNavigationGraph> list3 = NavigationManager.Instance.GraphsForPoints(this.transform.position , obj_goto.transform.position, 1.0f, NavigationManager.GraphType.NAVMESH, null);
		print("Path cuont: " + list3.Count);
		NavMeshPathGraph nmp3 = (NavMeshPathGraph)list3[0];
	}
	

	public virtual void Update()
	{
	}
}
