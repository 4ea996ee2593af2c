/*
 * Merges every enabled child mesh into atlased meshes once, at startup, and then removes the
 * original object. Start first groups each child mesh by shader name and then by material. For
 * each shader group, TextureCombineUtility builds one atlas material and returns where each
 * texture sits in the atlas. Each mesh's UVs are then remapped into its atlas rectangle. The
 * meshes are merged with MeshCombineUtility and placed under a new parent object that copies this
 * object's position, rotation and scale.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Mesh/Optimized Combine Children")]
public class OptimizedCombineChildren : MonoBehaviour {
	
	public TextureAtlasInfo textureAtlasProperties;
	
	private void Start() {
		
		// Reading .mesh gives each filter its own mesh instance, so the UV rewrites further down
		// change that copy and not the shared asset.
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		// Each instance matrix is made relative to this object, so the combined children below can
		// keep an identity local transform and still appear where the originals were.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Dictionary<string, Dictionary<Material, List<MeshCombineUtility.MeshInstance>>> shaderCombineList = new Dictionary<string, Dictionary<Material, List<MeshCombineUtility.MeshInstance>>>();
		for (int i=0;i<meshFilters.Length;i++) {
			Renderer curRenderer = meshFilters[i].GetComponent<Renderer>();
			MeshCombineUtility.MeshInstance instance;
			instance = new MeshCombineUtility.MeshInstance();
			instance.mesh = meshFilters[i].mesh;
			
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				instance.transform = myTransform * meshFilters[i].transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the mesh's sub-mesh count reuse the last sub-mesh: with 3
					// materials and 2 sub-meshes the indices are 0, 1, 1.
					instance.subMeshIndex = Math.Min(m, instance.mesh.subMeshCount - 1);
					// Each further material gets its own copy of the mesh, so each copy's UVs are
					// remapped once, into that material's atlas slot.
					if (m > 0) instance.mesh = (Mesh)Instantiate(instance.mesh);
					
					if (!shaderCombineList.ContainsKey(materials[m].shader.ToString())) {
						shaderCombineList.Add(materials[m].shader.ToString(), new Dictionary<Material, List<MeshCombineUtility.MeshInstance>>());
					}
					if (!shaderCombineList[materials[m].shader.ToString()].ContainsKey(materials[m])) {
						shaderCombineList[materials[m].shader.ToString()].Add(materials[m], new List<MeshCombineUtility.MeshInstance>());
					}
					
					shaderCombineList[materials[m].shader.ToString()][materials[m]].Add(instance);
				}
			}
		}
		
		foreach (KeyValuePair<string, Dictionary<Material, List<MeshCombineUtility.MeshInstance>>> combine in shaderCombineList) {

			Material[] materials = new Material[combine.Value.Keys.Count];
			int m=0;
			foreach (KeyValuePair<Material , List<MeshCombineUtility.MeshInstance>> combinelist in combine.Value) {
				materials[m] = combinelist.Key; 
				m++;
			}
		
			TextureCombineUtility.TexturePosition[] positions;
            Material newMat = TextureCombineUtility.combine(materials, out positions, textureAtlasProperties);
			// A null positions array means no atlas was returned: that shader group's meshes are then
			// combined material by material further down, each keeping its own material.
			if (positions != null) {
				
				List<MeshCombineUtility.MeshInstance> combineList = new List<MeshCombineUtility.MeshInstance>();
				foreach (KeyValuePair<Material , List<MeshCombineUtility.MeshInstance>> combinelist in combine.Value) {
					// A material is matched to an atlas slot by comparing its main texture name
					// with the first texture of each slot; if no name matches, it falls back to
					// the first slot.
					TextureCombineUtility.TexturePosition positionVal = positions[0];
					for (int i2=0;i2<positions.Length;i2++) {
						if (combinelist.Key.mainTexture.name == positions[i2].textures[0].name) {
							positionVal = positions[i2];
							break;
						}
					}
					
					for (int i=0;i<combinelist.Value.Count;i++) {
						Vector2[] uvs = combinelist.Value[i].mesh.uv;
						for (int u=0;u<uvs.Length;u++) {
							// The coordinate is scaled into the slot's rectangle: with slot x 0.5
							// and width 0.25, u 0.4 becomes 0.5 + 0.1 = 0.6.
							uvs[u].x = positionVal.position.x + uvs[u].x * positionVal.position.width;
							uvs[u].y = positionVal.position.y + uvs[u].y * positionVal.position.height;
						}
						combinelist.Value[i].mesh.uv = uvs;
						// The secondary UV sets get the same remap; an empty set leaves its loop
						// with nothing to do.
						uvs = combinelist.Value[i].mesh.uv1;
						for (int u=0;u<uvs.Length;u++) {
							uvs[u].x = positionVal.position.x + uvs[u].x * positionVal.position.width;
							uvs[u].y = positionVal.position.y + uvs[u].y * positionVal.position.height;
						}
						combinelist.Value[i].mesh.uv1 = uvs;
						uvs = combinelist.Value[i].mesh.uv2;
						for (int u=0;u<uvs.Length;u++) {
							uvs[u].x = positionVal.position.x + uvs[u].x * positionVal.position.width;
							uvs[u].y = positionVal.position.y + uvs[u].y * positionVal.position.height;
						}
						combinelist.Value[i].mesh.uv2 = uvs;
						combineList.Add(combinelist.Value[i]);
					}
				}
				Material finalMaterial = newMat;
			
				// Combine can return several meshes, and each one gets its own child object under
				// the shared parent.
				Mesh[] newMesh = MeshCombineUtility.Combine(combineList.ToArray());
				GameObject child = new GameObject("Combined "+gameObject.name+" "+combine.Key+" Mesh Parent");
				child.transform.position = transform.position;
				child.transform.rotation = transform.rotation;
				child.transform.localScale = transform.lossyScale;
				
				for (int i=0;i<newMesh.Length;i++) {
					// Create a mesh and add it to a child gameobject of this object
					GameObject meshObject = new GameObject("Combined "+gameObject.name+" Mesh");
					meshObject.transform.parent = child.transform;
					meshObject.tag = gameObject.tag;
					meshObject.layer = gameObject.layer;
					meshObject.transform.localScale = Vector3.one;
					meshObject.transform.localRotation = Quaternion.identity;
					meshObject.transform.localPosition = Vector3.zero;
					MeshFilter meshFilter = (MeshFilter)meshObject.AddComponent(typeof(MeshFilter));
					MeshRenderer newrenderer =  (MeshRenderer)meshObject.AddComponent(typeof(MeshRenderer));
					newrenderer.sharedMaterial = finalMaterial;
					
					meshFilter.mesh = newMesh[i];
					
				}
			} else {
				foreach (KeyValuePair<Material , List<MeshCombineUtility.MeshInstance>> combinelist in combine.Value) {
					foreach (Mesh mesh in MeshCombineUtility.Combine(combinelist.Value.ToArray())) {
						GameObject meshObject = new GameObject("Combined "+gameObject.name+" Mesh");
						meshObject.transform.position = transform.position;
						meshObject.transform.rotation = transform.rotation;
						meshObject.transform.localScale = transform.lossyScale;
						meshObject.tag = gameObject.tag;
						meshObject.layer = gameObject.layer;
						((MeshFilter)meshObject.AddComponent(typeof(MeshFilter))).mesh = mesh;
						((MeshRenderer)meshObject.AddComponent(typeof(MeshRenderer))).sharedMaterial = combinelist.Key;
					}
				}
			}
		}
		// Destroying this object also removes the original children, so only the combined objects
		// remain.
		Destroy(gameObject);
	}
}
