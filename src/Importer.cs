using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Importer {
	public static float[,] loadingarray;		// the array that the open panel has read, before LOAD
	public static Texture2D loadingtexture;		// its preview
	public static Dictionary<int,Color> surfcolors;		// radar colour of each surf code
	public static Dictionary<int,Texture2D> surftextures;	// 64x64 texture of each surf code

	// Defaults for ground, solid rock, hard rock, loose rock, dirt, soil, lava, ore seam, water, energy
	// crystal seam and recharge seam.
	const string defaultcolors = "0=170,140,100\n1=40,40,40\n2=80,80,80\n3=120,120,120\n4=150,110,70\n5=110,80,50\n6=230,80,20\n8=160,110,40\n9=40,80,200\n10=120,230,60\n11=240,230,60\n";
	const string defaulttextures = "0=textures/0.png\n1=textures/1.png\n2=textures/2.png\n3=textures/3.png\n4=textures/4.png\n5=textures/5.png\n6=textures/6.png\n8=textures/8.png\n9=textures/9.png\n10=textures/10.png\n11=textures/11.png\n";

	public static void LoadSurfDefs (string path) {
		surfcolors = new Dictionary<int,Color>();
		foreach (KeyValuePair<int,string> def in ReadCodes(path, defaultcolors)) {
			string[] c = def.Value.Split(new char[]{','});
			surfcolors[def.Key] = new Color(int.Parse(c[0])/255f, int.Parse(c[1])/255f, int.Parse(c[2])/255f);
		}
	}

	/// <summary>
	/// Each file is relative to the folder of surftextures.ini, or absolute. A missing one leaves its
	/// cells blank.
	/// </summary>
	public static void LoadSurfTextures (string path) {
		surftextures = new Dictionary<int,Texture2D>();
		foreach (KeyValuePair<int,string> def in ReadCodes(path, defaulttextures)) {
			string file = Path.Combine(Path.GetDirectoryName(path), def.Value);
			if (File.Exists(file)) surftextures[def.Key] = LoadTexture(file);
		}
	}

	/// <summary>
	/// Reads the code=value lines of a config file, as UI.LoadSettings reads its own, after writing the
	/// defaults when the file is missing. Lines without '=' or a numeric code are ignored.
	/// </summary>
	static Dictionary<int,string> ReadCodes (string path, string defaults) {
		if (!File.Exists(path)) File.WriteAllText(path, defaults);
		Dictionary<int,string> values = new Dictionary<int,string>();
		int code;
		foreach (string ln in File.ReadAllLines(path)) {
			string[] b = ln.Split(new char[]{'='});
			if (b.Length > 1 && int.TryParse(b[0], out code)) values[code] = b[1];
		}
		return values;
	}

	public static Texture2D LoadTexture (string path) {
		Texture2D tex = new Texture2D(2,2);
		tex.LoadImage(File.ReadAllBytes(path));
		return tex;
	}

	public static float[,] ImageToArray (Texture2D tex) {
		float[,] array = new float[tex.width, tex.height];
		for (int x = 0; x < tex.width; x++) for (int y = 0; y < tex.height; y++) array[x,y] = tex.GetPixel(x,y).grayscale;
		return array;
	}

	/// <summary>
	/// Reads a .map file: "MAP ", the count of the bytes that follow, width, height, then one word a
	/// cell, row by row from the top row. Each word is divided by scale.
	/// </summary>
	public static float[,] LoadMap (string path, float scale) {
		using (BinaryReader br = new BinaryReader(File.OpenRead(path))) {
			br.ReadBytes(8);
			int w = br.ReadInt32(), h = br.ReadInt32();
			float[,] array = new float[w,h];
			for (int y = h-1; y >= 0; y--) for (int x = 0; x < w; x++) array[x,y] = br.ReadUInt16()/scale;
			return array;
		}
	}

	public static float[,] LoadSurf (string path) {
		return LoadMap(path, 1);
	}

	public static void UpdateLoadingtexture () {
		loadingtexture = GreyTexture(loadingarray);
	}

	public static void UpdateLoadingSurf () {
		loadingtexture = SurfTexture(loadingarray);
	}

	public static Texture2D GreyTexture (float[,] array) {
		return ToTexture(array, v => new Color(v,v,v));
	}

	/// <summary>
	/// Colours each cell with its code's radar colour, black where the code has none.
	/// </summary>
	public static Texture2D SurfTexture (float[,] array) {
		return ToTexture(array, v => { Color c; return surfcolors.TryGetValue((int)v, out c) ? c : Color.black; });
	}

	static Texture2D ToTexture (float[,] array, Func<float,Color> colour) {
		Texture2D tex = new Texture2D(array.GetLength(0), array.GetLength(1));
		for (int x = 0; x < tex.width; x++) for (int y = 0; y < tex.height; y++) tex.SetPixel(x, y, colour(array[x,y]));
		tex.Apply();
		return tex;
	}
}
