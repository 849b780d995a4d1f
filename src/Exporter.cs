using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class Exporter {
	public static void ExportTexture (string path, byte[] bytes) {
		File.WriteAllBytes(path, bytes);
	}

	/// <summary>
	/// Writes Map.heightarray as a .map file: "MAP ", the count of the bytes that follow, width, height,
	/// then one word a cell, height*64*scale rounded, row by row from the top row.
	/// </summary>
	public static void ExportMap (string path, float scale) {
		int w = Map.heightarray.GetLength(0), h = Map.heightarray.GetLength(1);
		using (BinaryWriter bw = new BinaryWriter(File.Create(path))) {
			bw.Write(Encoding.ASCII.GetBytes("MAP "));
			bw.Write((uint)(8 + 2*w*h));
			bw.Write((uint)w);
			bw.Write((uint)h);
			for (int y = h-1; y >= 0; y--) for (int x = 0; x < w; x++) bw.Write((ushort)Math.Round(Map.heightarray[x,y]*64*scale));
		}
	}
}
