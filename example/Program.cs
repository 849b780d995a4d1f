// Does Unity's part for src/: builds the scene that UI expects, calls UI.Awake, then runs one frame for
// each line of standard input. The lines are listed in README.md.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program {
	static void Main (string[] args) {
		// The data folder is the first argument, or else the current directory; frames then run
		// until ReadLine returns null at the end of standard input.
		UI ui = Build(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
		string line;
		while ((line = Console.ReadLine()) != null) Frame(ui, line);
	}

	/// <summary>viewerparent holds viewer, which holds the camera; the terrain object has the DisplayMesh.</summary>
	public static UI Build (string dataFolder) {
		// This is set before UI.Awake runs at the end of Build, so Awake already sees the full
		// path of the data folder.
		Application.dataPath = Path.GetFullPath(dataFolder);
		GameObject viewerparent = new GameObject(), viewer = new GameObject(), camera = new GameObject();
		viewer.transform.parent = viewerparent.transform;
		camera.transform.parent = viewer.transform;
		// The camera starts 10 units above the viewer, in the viewer's local space.
		camera.transform.localPosition = new Vector3(0,10,0);
		camera.AddComponent<Camera>();

		GameObject terrain = new GameObject();
		terrain.AddComponent<MeshFilter>();
		// The terrain starts hidden; DisplayMesh.UpdateMesh later sets the renderer's enabled flag
		// from UI.showmesh.
		terrain.AddComponent<MeshRenderer>().enabled = false;
		DisplayMesh mesh = terrain.AddComponent<DisplayMesh>();
		// There must be five materials, because the DisplayMesh.mat setter indexes a five-entry
		// texture table with the same index, from 0 to 4.
		mesh.materials = new Material[5];
		for (int i = 0; i < mesh.materials.Length; i++) mesh.materials[i] = new Material();	// blank placeholders

		UI ui = new GameObject().AddComponent<UI>();
		ui.mesh = mesh;
		ui.viewer = viewer;
		ui.viewerparent = viewerparent;
		// Awake is sent inside Run, so if it throws, the exception is printed and Build still
		// returns the UI.
		Run(() => ui.SendMessage("Awake"));
		return ui;
	}

	public static void Frame (UI ui, string line) {
		// The line splits into at most two parts: "click Load image" gives "click" and "Load
		// image". An empty line gives the command "" and an empty argument, which makes a frame
		// with no input.
		string[] words = line.Split(new char[]{' '}, 2);
		// All input from the previous frame is cleared first; otherwise a click that no control
		// took would carry into the next frame.
		GUI.drawn.Clear();
		GUI.click = GUI.typed = null;
		GUI.clickPoint = null;
		Input.held.Clear();
		Input.scroll = 0;
		// Input is read before Update and OnGUI so that both see it, and coroutines step last.
		Run(() => Read(words[0], words.Length > 1 ? words[1] : string.Empty));
		Run(() => ui.SendMessage("Update"));
		Run(() => ui.SendMessage("OnGUI"));
		Run(ui.mesh.StepCoroutines);
		// Show runs after OnGUI, so it lists the controls drawn in this frame.
		if (words[0] == "show") Show(ui);
	}

	static void Read (string command, string arg) {
		string[] xy = arg.Split(' ');
		float x, y;
		switch (command) {
			case "click":
				// Two numbers, as in "click 1020 4", make a point on the screen; anything else
				// names the text of a control.
				if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) {
					GUI.clickPoint = new Vector2(x,y);
					// Input counts y from the bottom, so a click at y 4 gives 768 - 4 = 764.
					Input.mousePosition = new Vector3(x, Screen.height-y, 0);
				} else GUI.click = arg;
				break;
			case "type": GUI.typed = arg; break;
			// An unknown key name throws; keys parsed before it stay held, and Run prints the
			// exception.
			case "key": foreach (string key in xy) Input.held.Add((KeyCode)Enum.Parse(typeof(KeyCode), key)); break;
			case "scroll": Input.scroll = float.Parse(arg, CultureInfo.InvariantCulture); break;
		}
	}

	static void Show (UI ui) {
		foreach (GUI.Control c in GUI.drawn) {
			Console.WriteLine("{0} ({1},{2},{3},{4}) \"{5}\"{6}", c.kind, c.rect.x, c.rect.y, c.rect.width, c.rect.height, c.text,
				c.texture == null ? string.Empty : " texture " + c.texture.width + "x" + c.texture.height);
		}
		Console.WriteLine("viewerparent {0}, viewer {1}, camera {2}", ui.viewerparent.transform.position, ui.viewer.transform.position,
			ui.viewer.GetComponentInChildren<Camera>().transform.position);
		Mesh m = ui.mesh.GetComponent<MeshFilter>().mesh;
		MeshRenderer r = ui.mesh.GetComponent<MeshRenderer>();
		// IndexOf gives -1 when the renderer's material is none of the five, which prints as
		// "none"; otherwise the number is counted from 1.
		int material = Array.IndexOf(ui.mesh.materials, r.material);
		Console.WriteLine("mesh: {0} vertices, {1}, material {2}", m == null ? 0 : m.vertices.Length, r.enabled ? "shown" : "hidden",
			material < 0 ? "none" : (material+1).ToString());
	}

	// As in Unity, an exception is printed and the frame goes on.
	static void Run (Action step) {
		try { step(); }
		catch (Exception e) { Console.WriteLine(e.GetBaseException()); }
	}
}
