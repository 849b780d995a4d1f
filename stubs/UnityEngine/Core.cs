// Stand-in for Unity's engine, which does not run here: values, maths and the application, with only
// the members that src/ and example/ call.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public enum KeyCode { A, D, F, S, W, F5, LeftArrow, RightArrow, UpArrow, DownArrow, PageUp, PageDown, LeftShift, RightShift }
	public enum Space { World, Self }
	public enum ScaleMode { ScaleToFit }

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0,0); } }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0,0,0); } }
		public static Vector3 up { get { return new Vector3(0,1,0); } }
		public static Vector3 down { get { return new Vector3(0,-1,0); } }
		public static Vector3 right { get { return new Vector3(1,0,0); } }
		public static Vector3 left { get { return new Vector3(-1,0,0); } }
		public static Vector3 operator * (Vector3 v, float f) { return new Vector3(v.x*f, v.y*f, v.z*f); }
		public override string ToString () { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains (Vector2 p) { return p.x >= x && p.x < x+width && p.y >= y && p.y < y+height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1,0,0); } }
		public static Color black { get { return new Color(0,0,0); } }
		public float grayscale { get { return 0.299f*r + 0.587f*g + 0.114f*b; } }
	}

	public static class Mathf {
		public static float Clamp (float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
		public static float Max (float a, float b) { return Math.Max(a, b); }
	}

	public static class Time {
		/// <summary>
		/// This is fixed at 0.02 seconds a frame, whereas Unity gives the real time of the last
		/// frame.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Screen {
		/// <summary>
		/// The screen size is fixed at 1024x768, whereas Unity reports the real window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	public static class Application {
		// The data folder, set by the example from its first argument.
		public static string dataPath;
		// There is no renderer, so the screenshot is a blank picture of the screen's size.
		public static void CaptureScreenshot (string path) { File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG()); }
		/// <summary>
		/// The URL is only printed here; Unity opens it.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine("OpenURL " + url); }
	}
}
