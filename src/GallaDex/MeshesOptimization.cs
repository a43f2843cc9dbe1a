using UnityEngine;

namespace GallaDex
{
	public class MeshesOptimization : MonoBehaviour
	{
		public MeshesOptimization()
		{}

		/// <summary>
		/// Combine target parent game object and it's children
		/// (assumption: target parent game objects consist of game objects that all have meshes and the same material)
		/// </summary>
		/// <param name="parent">Parent.</param>
		public void    Combine( GameObject parent, Vector3 parentPos )
		{
			MeshFilter parentMeshFilter = null;
			
			parentMeshFilter = parent.GetComponent<MeshFilter>();
			if(parentMeshFilter == null )
			{
				parentMeshFilter = parent.AddComponent<MeshFilter>();
			}
			
			MeshRenderer parentRenderer = null;
			parentRenderer = parent.GetComponent<MeshRenderer>();
			if(parentRenderer == null )
			{
				parentRenderer = parent.AddComponent<MeshRenderer>();
			}

			// The result includes the parent's own filter. That filter is skipped at the Equals
			// check, but it can still become firstValidMeshIndex.
			MeshFilter[] meshFilters = parent.GetComponentsInChildren<MeshFilter>();
			CombineInstance[] combine = new CombineInstance[meshFilters.Length];
			
			int i = 0;
			
			int firstValidMeshIndex = -1;
			for( int iMeshFilter = 0; iMeshFilter < meshFilters.Length; ++iMeshFilter ) 
			{
				// Filters with no mesh or a disabled renderer are neither combined nor hidden.
				if(meshFilters[ iMeshFilter ].sharedMesh == null)
				{
					continue;
				}
				if(meshFilters[ iMeshFilter ].GetComponent<Renderer>().enabled == false)
				{
					continue;
				}
				
				
				// If no child qualifies, this stays -1 and the material lookup below throws.
				if(firstValidMeshIndex == -1)
				{
					firstValidMeshIndex = iMeshFilter;
				}
				
				
				if( meshFilters[ iMeshFilter ].Equals( parentMeshFilter ) )
				{
					continue;
				}
				
				combine[i].mesh = meshFilters[ iMeshFilter ].sharedMesh;
				// World matrices are used, and the result is drawn through the parent's transform.
				// The parent needs identity position, rotation and scale to keep geometry in
				// place.
				combine[i++].transform = meshFilters[ iMeshFilter ].transform.localToWorldMatrix;
				
				// Sources are deactivated so they aren't drawn twice alongside the combined mesh.
				meshFilters[ iMeshFilter ].gameObject.SetActive( false );
				
			}
			
			// Only the i entries filled above are combined.
			System.Array.Resize(ref combine, i);
			parentMeshFilter.mesh.CombineMeshes(combine);
			
			
			//========================================
			// as the materials are all well-tested,
			// I simply use the material of the very first mesh
			// so there will be only 1 game object with 1 material
			//========================================
			parentMeshFilter.GetComponent<Renderer>().material = meshFilters[ firstValidMeshIndex ].GetComponent<Renderer>().material;
			// This moves this component's own transform, not parent.
			transform.localPosition = parentPos;
			
			Debug.Log("Meshes combine done");
		}
	}
}
