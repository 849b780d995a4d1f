using UnityEngine;

/// <summary>
/// The loaded heightmap and surf map: their arrays, indexed [x, y] with y = 0 as the bottom row, and the
/// textures made from them.
/// </summary>
public static class Map {
	public static DisplayMesh mesh;
	public static float[,] heightarray;
	public static float[,] surfarray;
	public static Texture2D heightmap;
	public static Texture2D surfmap;
	public static Texture2D surftexture;

	public static void UpdateHeightmap () {
		heightmap = Importer.GreyTexture(heightarray);
		mesh.mat = mesh.mat;	// shows the new texture
	}

	/// <summary>
	/// surfmap is one pixel a cell in its code's radar colour, and surftexture is the code's 64x64
	/// texture in each cell, blank where the code has none.
	/// </summary>
	public static void UpdateSurfmap () {
		surfmap = Importer.SurfTexture(surfarray);
		surftexture = new Texture2D(surfarray.GetLength(0)*64, surfarray.GetLength(1)*64);
		for (int x = 0; x < surfarray.GetLength(0); x++) {
			for (int y = 0; y < surfarray.GetLength(1); y++) {
				Texture2D tex;
				if (!Importer.surftextures.TryGetValue((int)surfarray[x,y], out tex)) continue;
				for (int i = 0; i < 64; i++) for (int j = 0; j < 64; j++) surftexture.SetPixel(x*64+i, y*64+j, tex.GetPixel(i,j));
			}
		}
		surftexture.Apply();
		mesh.mat = mesh.mat;
	}
}
