// Stand-in for Unity's Texture2D: it holds its pixels, y = 0 being the bottom row, and hands PNG/JPG
// decoding and PNG encoding to StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {
	public class Texture2D {
		Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width*height];
		}

		// Coordinates outside the texture wrap around, as with Unity's default wrap mode.
		public Color GetPixel (int x, int y) { return pixels[((y%height+height)%height)*width + (x%width+width)%width]; }
		public void SetPixel (int x, int y, Color color) { pixels[y*width + x] = color; }
		public void Apply () { }

		public bool LoadImage (byte[] data) {
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			width = image.Width;
			height = image.Height;
			pixels = new Color[width*height];
			for (int i = 0; i < pixels.Length; i++) {
				int p = ((height-1-i/width)*width + i%width)*4;	// the file's rows run from the top
				pixels[i] = new Color(image.Data[p]/255f, image.Data[p+1]/255f, image.Data[p+2]/255f, image.Data[p+3]/255f);
			}
			return true;
		}

		public byte[] EncodeToPNG () {
			byte[] data = new byte[width*height*4];
			for (int i = 0; i < pixels.Length; i++) {
				Color c = GetPixel(i%width, height-1-i/width);
				float[] channels = { c.r, c.g, c.b, c.a };
				for (int k = 0; k < 4; k++) data[i*4+k] = (byte)Math.Round(Mathf.Clamp(channels[k], 0, 1)*255);
			}
			using (MemoryStream stream = new MemoryStream()) {
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}
}
