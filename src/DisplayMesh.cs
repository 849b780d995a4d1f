using System.Collections;
using UnityEngine;

/// <summary>
/// The terrain of the 3D view, on the object's MeshFilter and MeshRenderer.
/// </summary>
public class DisplayMesh : MonoBehaviour {
	public Material[] materials;	// one for each entry of UI's Material toolbar, given by the scene
	int matindex = 0;

	/// <summary>
	/// The index of the material that the mesh is drawn with. Setting it puts that material on the
	/// renderer with its map texture: none for 0 and 1, the heightmap for 2, the surf map for 3 and the
	/// surf texture for 4.
	/// </summary>
	public int mat {
		get{ return matindex; }
		set{
			matindex = value;
			materials[value].mainTexture = new Texture2D[]{null,null,Map.heightmap,Map.surfmap,Map.surftexture}[value];
			GetComponent<MeshRenderer>().material = materials[value];
		}
	}

	/// <summary>
	/// While UI.showmesh is on, builds one vertex a cell, 0.1 world units apart and centred on the
	/// origin, with the top of the picture toward +Z and a height of 1 standing UI.heightfactor cells high.
	/// </summary>
	IEnumerator UpdateMesh () {
		yield return null;	// lets "Loading..." show for a frame
		float[,] heights = Map.heightarray;
		if (UI.showmesh && heights!=null) {
			int w = heights.GetLength(0), d = heights.GetLength(1);
			Vector3[] vertices = new Vector3[w*d];
			Vector2[] uv = new Vector2[w*d];
			int[] triangles = new int[(w-1)*(d-1)*6];
			int t = 0;
			for (int y = 0; y < d; y++) {
				for (int x = 0; x < w; x++) {
					int i = y*w+x;
					vertices[i] = new Vector3((x-(w-1)/2f)*0.1f, heights[x,y]*UI.heightfactor*0.1f, (y-(d-1)/2f)*0.1f);
					uv[i] = new Vector2(x/(float)(w-1), y/(float)(d-1));
					if (x==w-1 || y==d-1) continue;
					// two triangles a square, clockwise seen from above
					int[] square = {i, i+w, i+w+1, i, i+w+1, i+1};
					square.CopyTo(triangles, t);
					t += 6;
				}
			}
			Mesh m = new Mesh();
			m.vertices = vertices;
			m.uv = uv;
			m.triangles = triangles;
			m.RecalculateNormals();
			GetComponent<MeshFilter>().mesh = m;
		}
		GetComponent<MeshRenderer>().enabled = UI.showmesh;
		UI.loadingmesh = false;
	}
}
