/*
 * Builds a one-unit square in the XZ plane at y 0 as a child object named "Block", with a
 * MeshFilter, a MeshRenderer and UVs equal to each vertex's x and z.
 */
using UnityEngine;

public class MeshPlane : MonoBehaviour {
	// Use this for initialization
	public virtual void  Start (){
		GameObject newMesh = new GameObject("Block");
		Mesh mesh = new Mesh();
		MeshFilter mFilter = ((MeshFilter)(newMesh.AddComponent(typeof(MeshFilter))));
		newMesh.AddComponent(typeof(MeshRenderer));
		 
		Vector3[] vertices = new Vector3[4];
		int[] triangleIndices;
		
		vertices[0] = new Vector3(0, 0, 0);
		vertices[1] = new Vector3(0, 0, 1);
		vertices[2] = new Vector3(1, 0, 1);
		vertices[3] = new Vector3(1, 0, 0);
		// Both triangles wind clockwise seen from above, so Unity renders the square facing +Y.
		triangleIndices = new int[] {0, 1, 2, 0, 2, 3};
		
		mesh.vertices = vertices;
		mesh.triangles = triangleIndices;
		
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		
		for(int thisUV =0; thisUV <uvs.Length ; thisUV ++){
			uvs [thisUV ] = new Vector2 (mesh.vertices [thisUV ] .x , mesh.vertices [thisUV ] . z );
		}
		
		mesh.uv = uvs;
		
		mFilter.mesh= mesh;
		newMesh.transform.parent = this.transform;
	}

	// Update is called once per frame
	public virtual void  Update (){

}
}
