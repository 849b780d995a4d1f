// One short test for each thing that the tool does, each driving UI through the example's scene and
// frames, as the start does. UI and Map keep their state in statics, so every test starts them afresh in
// a new folder.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class JobTests : IDisposable {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own empty temporary folder.
	/// </summary>
	string data = Directory.CreateTempSubdirectory().FullName;
	StringWriter output = new StringWriter();
	UI ui;

	public JobTests () {
		// Console output is captured, so that Dispose can check it for exceptions and tests can
		// look for printed lines such as OpenURL.
		Console.SetOut(output);
		Start();
	}

	// Frames print an exception and go on, as in Unity, so none may have been printed.
	public void Dispose () { Assert.DoesNotContain("Exception", output.ToString()); }

	void Start () {
		// Running UI's static initializer again resets UI's static fields to their starting
		// values, even though the type was initialized before.
		typeof(UI).TypeInitializer.Invoke(null, null);
		// Map's arrays and textures are static, so they outlive a test unless they are cleared
		// here.
		Map.heightarray = Map.surfarray = null;
		Map.heightmap = Map.surfmap = Map.surftexture = null;
		ui = Program.Build(data);
	}

	void Run (params string[] lines) { foreach (string line in lines) Program.Frame(ui, line); }
	/// <summary>
	/// This gives the first control drawn in the last frame with exactly that text, or null, so a
	/// test can assert that a control is present or absent.
	/// </summary>
	static GUI.Control Drawn (string text) { return GUI.drawn.FirstOrDefault(c => c.text == text); }
	/// <summary>
	/// Single throws unless exactly one text field was drawn in the frame.
	/// </summary>
	static string Field () { return GUI.drawn.Single(c => c.kind == "TextField").text; }
	/// <summary>
	/// The preview is told apart from other pictures by its width of 300.
	/// </summary>
	static Texture2D Preview () { return GUI.drawn.First(c => c.kind == "DrawTexture" && c.rect.width == 300).texture; }
	string InData (string name) { return Path.Combine(data, name); }
	Mesh Terrain () { return ui.mesh.GetComponent<MeshFilter>().mesh; }
	Material Shown () { return ui.mesh.GetComponent<MeshRenderer>().material; }

	// A w x h picture, grey (1 + x + w*row)*16, row 0 at the top: each pixel a distinct grey.
	string Png (string name, int w, int h) {
		Texture2D tex = new Texture2D(w, h);
		// For a 4x3 picture, the top left pixel (x 0, y 2) is row 0 and gets 16, and the bottom
		// right (x 3, y 0) is row 2 and gets (1 + 3 + 8)*16 = 192. Greys stay under 256 only while
		// w*h is at most 15.
		for (int x = 0; x < w; x++) for (int y = 0; y < h; y++) { float g = (1 + x + w*(h-1-y))*16/255f; tex.SetPixel(x, y, new Color(g, g, g)); }
		File.WriteAllBytes(InData(name), tex.EncodeToPNG());
		return InData(name);
	}

	// A .map file, its words row by row from the top.
	string MapFile (string name, int w, int h, Func<int,int,int> word) {
		using (BinaryWriter bw = new BinaryWriter(File.Create(InData(name)))) {
			bw.Write(Encoding.ASCII.GetBytes("MAP "));
			// The count covers width, height and 2 bytes a cell: 8 + 24 = 32 for 4x3, after an
			// 8-byte header.
			bw.Write((uint)(8 + 2*w*h));
			bw.Write((uint)w);
			bw.Write((uint)h);
			// Rows are written top first, so row 0 lands at y = h-1 once Importer.LoadMap reads
			// it.
			for (int row = 0; row < h; row++) for (int x = 0; x < w; x++) bw.Write((ushort)word(x, row));
		}
		return InData(name);
	}

	/// <summary>
	/// A load opens the panel, types the path, reads it with "-&gt;", commits it with LOAD, and
	/// then runs an empty frame so the new state is drawn.
	/// </summary>
	void LoadImage (string path) { Run("click Load image", "type " + path, "click ->", "click LOAD", ""); }
	void LoadSurf (string path) { Run("click Load surf", "type " + path, "click ->", "click LOAD", ""); }
	/// <summary>
	/// Every row holds codes 0, 1, 9 and 11 by column: ground, solid rock, water and recharge seam.
	/// </summary>
	string Surf4x3 () { return MapFile("Surf.map", 4, 3, (x, row) => new[]{ 0, 1, 9, 11 }[x]); }

	[Fact]
	public void StartWritesTheDefaultSettingsAndDrawsTheStartScreen () {
		Run("");
		foreach (string text in new[]{ "no heightmap loaded", "Load image", "Load map", "?" }) Assert.NotNull(Drawn(text));
		Texture2D blank = Preview();
		Run("");
		// The same texture object comes back in the second frame, so the preview is not rebuilt
		// each frame.
		Assert.Same(blank, Preview());
		foreach (string ini in new[]{ "surfdefs.ini", "surftextures.ini" }) {
			string[] codes = File.ReadAllLines(InData(ini)).Select(l => l.Split('=')[0]).ToArray();
			Assert.Equal(new[]{ "0", "1", "2", "3", "4", "5", "6", "8", "9", "10", "11" }, codes);
		}
		// The stored load path is the data folder with a trailing "/".
		Assert.Contains("imageloadpath=" + data + "/", File.ReadAllLines(InData("settings.ini")));
		File.WriteAllText(InData("surfdefs.ini"), "0=1,2,3\n");
		// On a restart, an existing surfdefs.ini is read as it is; defaults are written only when
		// the file is missing.
		Start();
		Assert.Equal("0=1,2,3\n", File.ReadAllText(InData("surfdefs.ini")));
	}

	[Fact]
	public void LoadImageMakesItTheHeightmapWithItsTopAtTheTop () {
		Run("click Load image", "type " + InData("none.png"), "click ->");
		// A path that does not exist reads nothing, so no LOAD button is offered.
		Assert.Null(Drawn("LOAD"));
		Run("type " + Png("in.png", 4, 3), "click ->");
		Assert.NotNull(Drawn("Image size: 4 x 3"));
		Run("click LOAD", "");
		Assert.NotNull(Drawn("4x3 heightmap"));
		// y 2 is the top row of a 3-high array, so [0,2] holds the top left grey, 16/255; [3,0] is
		// the bottom right, 192/255.
		Assert.Equal(16/255f, Map.heightarray[0,2], 4);	// the top left pixel
		Assert.Equal(192/255f, Map.heightarray[3,0], 4);
	}

	[Fact]
	public void LoadMapScalesEachWordBy64 () {
		// Word x + 10*row: [3,2] is row 0, x 3, giving 3/64; [0,0] is row 2, x 0, giving 20/64.
		string path = MapFile("High.map", 4, 3, (x, row) => x + 10*row);
		Run("click Load map", "type " + path, "click ->");
		Assert.NotNull(Drawn("Map size: 4 x 3"));
		Run("click LOAD", "");
		Assert.NotNull(Drawn("4x3 heightmap"));
		Assert.Equal(3/64f, Map.heightarray[3,2]);
		Assert.Equal(20/64f, Map.heightarray[0,0]);
	}

	[Fact]
	public void SaveImageWritesTheHeightmapsGreys () {
		LoadImage(Png("in.png", 4, 3));
		Run("click Save image", "type " + InData("out.png"), "click SAVE");
		Texture2D saved = Importer.LoadTexture(InData("out.png")), given = Importer.LoadTexture(InData("in.png"));
		Assert.Equal(4, saved.width);
		for (int x = 0; x < 4; x++) for (int y = 0; y < 3; y++) Assert.Equal(given.GetPixel(x,y).r, saved.GetPixel(x,y).r, 3);
	}

	[Fact]
	public void SaveMapKeepsTheWordsOfALoadedMap () {
		// The largest word is 3002, which fits a ushort, and each word survives the division by 64
		// on load and the multiplication by 64 on save.
		string path = MapFile("High.map", 4, 3, (x, row) => 1000*x + row);
		Run("click Load map", "type " + path, "click ->", "click LOAD", "click Save map", "type " + InData("out.map"), "click SAVE");
		// The 16 header bytes plus 2 bytes for each of the 12 cells make 40.
		Assert.Equal(16 + 2*12, new FileInfo(InData("out.map")).Length);
		Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(InData("out.map")));
	}

	[Fact]
	public void LoadSurfShowsItsColoursOnlyWhenItsSizeMatches () {
		LoadImage(Png("in.png", 4, 3));
		// A 5x3 surf map against a 4x3 heightmap is refused.
		Run("click Load surf", "type " + MapFile("wide.map", 5, 3, (x, row) => 0), "click ->");
		Assert.NotNull(Drawn("Map dimensions do not match!"));
		Assert.Null(Drawn("LOAD"));
		LoadSurf(Surf4x3());
		// Once a surf map loads, the shown material is index 4, the surf texture.
		Assert.Same(ui.mesh.materials[4], Shown());
		Run("click Surf");
		// Column 2 holds code 9, water, whose default colour is 40,80,200.
		Color water = Preview().GetPixel(2, 0);
		Assert.Equal(new[]{ 40/255f, 80/255f, 200/255f }, new[]{ water.r, water.g, water.b });
	}

	[Fact]
	public void SaveSurfWritesItsColours () {
		LoadImage(Png("in.png", 4, 3));
		LoadSurf(Surf4x3());
		Run("click Save surf", "type " + InData("surf.png"), "click SAVE");
		Texture2D saved = Importer.LoadTexture(InData("surf.png"));
		// Column 3 holds code 11, whose default red is 240.
		Assert.Equal((3, 240/255f), (saved.height, saved.GetPixel(3, 1).r));	// 11, the recharge seam
	}

	[Fact]
	public void SurfViewsSwitchThePreview () {
		Directory.CreateDirectory(InData("textures"));
		Texture2D red = new Texture2D(64, 64);
		// i%64 and i/64 walk every pixel of the 64x64 texture.
		for (int i = 0; i < 64*64; i++) red.SetPixel(i%64, i/64, Color.red);
		File.WriteAllBytes(InData("textures/1.png"), red.EncodeToPNG());
		// A file that fails to decode leaves the texture at 2x2 in default colours with alpha 0,
		// and GetPixel wraps it over the whole cell.
		File.WriteAllText(InData("textures/9.png"), "not a picture");
		// Start runs again so that the surf textures are read from the new files.
		Start();
		LoadImage(Png("in.png", 4, 3));
		LoadSurf(Surf4x3());
		Run("click Texture");
		Texture2D tex = Preview();
		// The surf texture has 64 pixels a cell: 4*64 by 3*64.
		Assert.Equal((256, 192), (tex.width, tex.height));
		// Pixel (74, 70) lies in cell (1,1), whose code 1 has the red texture.
		Assert.Equal(Color.red, tex.GetPixel(64 + 10, 70));
		Assert.Equal(0, tex.GetPixel(128 + 10, 70).a);	// code 9 has no texture that loads
		Run("click Surf");
		// The surf view is back to one pixel a cell.
		Assert.Equal(4, Preview().width);
		Run("click Height");
		Assert.Same(Map.heightmap, Preview());
	}

	[Fact]
	public void AHeightmapOfAnotherSizeClearsTheSurfMap () {
		LoadImage(Png("in.png", 4, 3));
		LoadSurf(Surf4x3());
		LoadImage(Png("same.png", 4, 3));
		Assert.NotNull(Map.surfarray);
		// A heightmap of another size drops the surf map and its Surf button.
		LoadImage(Png("wide.png", 5, 3));
		Assert.Null(Map.surfarray);
		Assert.Null(Drawn("Surf"));
		// Material 2 carries the heightmap.
		Assert.Same(ui.mesh.materials[2], Shown());
	}

	[Fact]
	public void ThreeDViewBuildsTheTerrainAndSwitchesMaterials () {
		LoadImage(Png("in.png", 4, 3));
		Run("click 3D view", "");
		Assert.NotNull(Drawn("Loading..."));
		// A 4x3 map has 12 vertices and (4-1)*(3-1) squares of 6 indices each, which makes 36.
		Assert.Equal((12, 36), (Terrain().vertices.Length, Terrain().triangles.Length));
		Vector3 top = Terrain().vertices.OrderBy(v => v.y).Last();	// the lightest, bottom right pixel
		// Column 3 gives (3 - 1.5)*0.1 = 0.15, and row y 0 gives (0 - 1)*0.1 = -0.1; a height of
		// 0.8*192/255 means UI.heightfactor starts at 8.
		Assert.Equal(0.15f, top.x, 4);
		Assert.Equal(-0.1f, top.z, 4);
		Assert.Equal(0.8f*192/255, top.y, 4);
		Run("");
		Assert.Equal(new[]{ "1", "2", "3" }, GUI.drawn.Where(c => c.kind.StartsWith("Toolbar")).Select(c => c.text));
		Run("click 2");
		// Toolbar button "2" is index 1.
		Assert.Same(ui.mesh.materials[1], Shown());
		Assert.True(ui.mesh.GetComponent<MeshRenderer>().enabled);
		Run("click 3D view", "");
		// A second click on 3D view hides the terrain again.
		Assert.False(ui.mesh.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void AClickOnThePreviewMovesTheViewerOverThatPoint () {
		// The point (1020, 4) is near the top right corner of the 1024x768 screen; with no
		// heightmap loaded, the viewer stays at the origin.
		Run("click 1020 4");
		Assert.Equal("(0.00, 0.00, 0.00)", ui.viewer.transform.position.ToString());
		LoadImage(Png("in.png", 4, 3));
		Run("click 1020 4");
		Assert.Equal("(0.20, 0.50, 0.20)", ui.viewer.transform.position.ToString());
	}

	[Fact]
	public void CameraKeysRotateMoveZoomAndRecentre () {
		Transform camera = ui.viewer.GetComponentInChildren<Camera>().transform;
		Run("key W");
		Assert.Equal("(0.00, 0.00, 0.04)", ui.viewerparent.transform.position.ToString());
		Run("key LeftArrow LeftShift", "key F", "key W LeftShift");	// turned 5 degrees, then 0.2 forward
		Assert.Equal("(0.02, 0.00, 0.20)", ui.viewerparent.transform.position.ToString());
		Run("scroll -20");
		// Scrolling by -20 takes the camera from 10 to 20 units above the viewer.
		Assert.Equal(20, camera.localPosition.y);
		Run("key PageUp");
		// One frame of PageUp lowers the camera by 0.1.
		Assert.Equal(19.9f, camera.localPosition.y, 4);
		Run("scroll 20", "key PageDown LeftShift");
		Assert.Equal(0.5f, camera.localPosition.y, 4);
	}

	[Fact]
	public void F5WritesAScreenshot () {
		Run("key F5");
		// The stub's screenshot is blank, so only the file's existence is checked.
		Assert.True(File.Exists(InData("screenshot.png")));
	}

	[Fact]
	public void HelpOpensTheAddressAndRefreshRecoloursTheSurfMap () {
		LoadImage(Png("in.png", 4, 3));
		LoadSurf(Surf4x3());
		Run("click ?", "");
		Assert.Contains(GUI.drawn, c => c.text.Contains("Delete any config file"));
		Run("click RRU topic");
		Assert.Contains("OpenURL http", output.ToString());
		File.WriteAllText(InData("surfdefs.ini"), "0=255,0,0\n");
		// The frame after closing with "x" shows whether the help panel is gone.
		Run("click Refresh settings", "click x", "");
		Assert.Null(Drawn("Refresh settings"));
		Assert.Equal(Color.red, Map.surfmap.GetPixel(0, 0));
		// Code 1 is missing from the new surfdefs.ini, so its cells turn black.
		Assert.Equal(Color.black, Map.surfmap.GetPixel(1, 0));	// code 1 has lost its colour
	}

	[Fact]
	public void EachPanelStartsFromTheLastPathUsed () {
		LoadImage(Png("in.png", 4, 3));
		Run("click Save map", "type " + InData("out.map"), "click SAVE");
		// A restart keeps each panel's last path through settings.ini.
		Start();
		Run("click Load image", "");
		Assert.Equal(InData("in.png"), Field());
		LoadImage(InData("in.png"));
		Run("click Save map", "");
		Assert.Equal(InData("out.map"), Field());
	}

	[Fact]
	public void FileBrowserHandsThePickedPathBackToItsPanel () {
		Directory.CreateDirectory(InData("sub"));
		string picked = Png("sub/in.png", 4, 3);
		Run("click Load image", "click ...", "");
		// The file browser starts in the data folder, where settings.ini is listed.
		Assert.NotNull(Drawn("settings.ini"));
		Run("click sub", "click in.png", "click Load", "click ->");
		Assert.NotNull(Drawn("Image size: 4 x 3"));
		Assert.Equal(picked, Field());
		Run("click LOAD", "click Save map", "click ...", "click /", "click Cancel", "");
		// Cancel hands nothing back, so the Save map field keeps its starting path.
		Assert.Equal(data + "/High.map", Field());
		// The browser opened from Save map returns the picked file to that panel's field.
		Run("click ...", "click sub", "click in.png", "click Load", "");
		Assert.Equal(picked, Field());
	}
}
