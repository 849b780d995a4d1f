/*
 * Runs the converter's on-screen GUI and the keyboard and mouse camera controls. The static `mode`
 * picks the one panel `OnGUI` draws: 0 none, 1 image load, 2 file browser, 3 map load, 4 image
 * save, 5 map save, 6 surf load, 7 surf save. Load panels first read a file into
 * `Importer.loadingarray` for a preview, and LOAD then commits it to `Map` and restarts the mesh
 * coroutine. The last-used paths persist in settings.ini under `Application.dataPath`, which is
 * rewritten whenever a path is used. The file browser records in `filewindowmode` which panel
 * opened it, and writes the chosen path back into that panel's field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class UI : MonoBehaviour {
	public static string pathIL;		// current image load dir
	public static string pathIS;		// current image save dir
	public static string pathML;		// current map load dir
	public static string pathMS;		// current map save dir
	public static string pathSL;		// current surf load dir
	public static string pathSS;		// current surf save dir
	
	public static bool help = false;
	/// <summary>
	/// Selects the panel `OnGUI` draws (0 none, 1 image load, 2 file browser, 3 map load, 4 image
	/// save, 5 map save, 6 surf load, 7 surf save). `SwitchToFileWindow` also uses it as an array
	/// index.
	/// </summary>
	public static int mode = 0;
	/// <summary>
	/// Panel mode that opened the file browser; Cancel and Load both return to it.
	/// </summary>
	public static int filewindowmode = 0;

	/// <summary>
	/// Editable path fields of the panels. Each is seeded from its matching pathXX when the panel
	/// opens, and is copied back only when the file is actually read or saved.
	/// </summary>
	public static string imageloadpath;
	/// <summary>
	/// Path shown in the file browser: the folder being browsed, or the full name of a clicked
	/// file, which Load hands back.
	/// </summary>
	public static string FWpath;
	public static string imagesavepath;
	public static string maploadpath;
	public static string mapsavepath;
	public static string surfloadpath;
	public static string surfsavepath;
	
	/// <summary>
	/// Scroll positions of the browser's path bar, folder list and file list. They are static, so
	/// they persist across frames and across openings of the browser.
	/// </summary>
	static Vector2 vFWbar = Vector2.zero;
	static Vector2 vFWdir = Vector2.zero;
	static Vector2 vFWfile = Vector2.zero;

	/// <summary>
	/// Exposes the mesh's material index to the toolbar; it reads 0 and ignores writes while no
	/// `DisplayMesh` is assigned.
	/// </summary>
	int matSelection {
		get{ return (mesh==null) ? 0 : mesh.mat; }
		set{ if(mesh!=null)mesh.mat=value;}
	}
	/// <summary>
	/// Toolbar labels: five materials are offered once a surf map is loaded, three otherwise.
	/// </summary>
	static string[] matSelector = new string[]{"1","2","3","4","5"};
	static string[] matSelector2 = new string[]{"1","2","3"};
	/// <summary>
	/// Index into `surfmodes` choosing what the 300x300 preview shows: 0 heightmap, 1 surf map, 2
	/// generated texture.
	/// </summary>
	static int surfdisplaymode = 0;
	static string[] surfmodes = new string[]{"Height","Surf","Texture"};
	Texture2D blank;	// shown in the preview while it has nothing to show

	static GUIStyle redlabel;
	/// <summary>
	/// Found anew on every read by searching viewer's children; zooming moves this object's local
	/// y.
	/// </summary>
	GameObject maincamera {
		get{ return viewer.GetComponentInChildren<Camera>().gameObject; }
	}
	
	public DisplayMesh mesh;
	public GameObject viewer;
	public GameObject viewerparent;
	
	// File browser variables
	static DirectoryInfo dir;
	/// <summary>
	/// Breadcrumb folders from the root down to the current folder, with each button's width at the
	/// same index in `sizes`; `BuildFileWindow` fills both.
	/// </summary>
	static List<DirectoryInfo> paths;
	static DirectoryInfo[] folders;
	static FileInfo[] files;
	static List<float> sizes;
	/// <summary>
	/// Sum of all breadcrumb button widths, used as the content width of the path bar's scroll
	/// view.
	/// </summary>
	static float pathbuttonslength;
	static bool driveletter = false;
	
	public static float heightfactor = 8;
	
	public static ushort resizeX = 1;
	public static ushort resizeY = 1;
	/// <summary>
	/// Set to the loaded data's width and height whenever a file is read into a load panel.
	/// </summary>
	public static string resizeXs = "1";
	public static string resizeYs = "1";
	
	public static bool showmesh = false;
	/// <summary>
	/// `showmesh` as of the last frame; a difference starts the `UpdateMesh` coroutine, whichever
	/// way the toggle flipped.
	/// </summary>
	public static bool previous = false;
	/// <summary>
	/// `help` as of the last frame, used to detect the moment help opens so any open panel can be
	/// closed.
	/// </summary>
	public static bool previoushelp = false;
	
	/// <summary>
	/// Set true before each `UpdateMesh` start; while it is true the 3D toggle is replaced by a
	/// Loading label.
	/// </summary>
	public static bool loadingmesh = false;

	/// <summary>
	/// Speed multiplier for the camera controls: 5 while either Shift key is held, otherwise 1.
	/// </summary>
	public static float shiftmod {
		get{
			return (Input.GetKey(KeyCode.LeftShift)||Input.GetKey(KeyCode.RightShift)) ? 5f : 1f;
		}
	}
	
	/// <summary>
	/// `Map.mesh` is wired up first. Surf colours and textures are read next, then the settings,
	/// which writes a default settings.ini if none exists.
	/// </summary>
	void Awake () {
		Map.mesh = mesh;
		Importer.LoadSurfDefs(Application.dataPath+"/surfdefs.ini");
		Importer.LoadSurfTextures(Application.dataPath+"/surftextures.ini");
		LoadSettings();
		// 1x1 texture drawn in place of any preview texture that is still null.
		blank = new Texture2D(1,1);
	}
	
	void Update () { 
		// Left and right rotate `viewerparent` about world up at 50 degrees per second (250 with
		// Shift), while up and down tilt `viewer` about its own x axis.
		if (Input.GetKey(KeyCode.LeftArrow)) viewerparent.transform.Rotate( Vector3.up*shiftmod*50*Time.deltaTime ,Space.World);
		if (Input.GetKey(KeyCode.RightArrow)) viewerparent.transform.Rotate( Vector3.down*shiftmod*50*Time.deltaTime ,Space.World);
		if (Input.GetKey(KeyCode.UpArrow)) viewer.transform.Rotate( Vector3.right*shiftmod*50*Time.deltaTime );
		if (Input.GetKey(KeyCode.DownArrow)) viewer.transform.Rotate( Vector3.left*shiftmod*50*Time.deltaTime );
		
		// Changes only the camera's local y, at 5 units per second, clamped to [0,20], and resets
		// x and z to 0. For example, y=1 with Shift held for 0.5 s gives 1-12.5, which clamps to
		// 0.
		if (Input.GetKey(KeyCode.PageUp)) maincamera.transform.localPosition = new Vector3(0,Mathf.Clamp( maincamera.transform.localPosition.y - shiftmod*5*Time.deltaTime ,0,20),0);
		if (Input.GetKey(KeyCode.PageDown)) maincamera.transform.localPosition = new Vector3(0,Mathf.Clamp( maincamera.transform.localPosition.y + shiftmod*5*Time.deltaTime ,0,20),0);
		if (Input.GetKey(KeyCode.F5)) Application.CaptureScreenshot( Application.dataPath+"/screenshot.png" );
		
		// Runs every frame: a positive scroll axis lowers y by 2 per axis unit (10 with Shift),
		// using the same [0,20] clamp as the keys.
		maincamera.transform.localPosition = new Vector3(
			0,
			Mathf.Clamp( maincamera.transform.localPosition.y - shiftmod*2*Input.GetAxis("Mouse ScrollWheel") ,0,20),
			0
		);
		// Moves `viewerparent` in its own frame by 0.04 units per frame at full axis (0.2 with
		// Shift).
		viewerparent.transform.Translate( new Vector3(
			shiftmod*0.04f*Input.GetAxis("Horizontal"),
			0,
			shiftmod*0.04f*Input.GetAxis("Vertical")
		),Space.Self);
		
		if (Input.GetKeyDown(KeyCode.F)) {
			viewerparent.transform.position = Vector3.zero;
		}
	}

	/// <summary>
	/// Defaults are assigned first, so any key missing from settings.ini keeps its default. Lines
	/// are key=value, and unknown keys are ignored.
	/// </summary>
	void LoadSettings () {
		pathIL = Application.dataPath+"/";	// default image load path
		pathIS = Application.dataPath+"/";	// default image save path
		pathML = Application.dataPath+"/High.map";	// default map load path
		pathMS = Application.dataPath+"/High.map";	// default map save path
		pathSL = Application.dataPath+"/Surf.map";	// default surf load path
		pathSS = Application.dataPath+"/Surf.map";	// default surf save path
		if (File.Exists(Application.dataPath+"/settings.ini")) {
			using (FileStream fs = File.OpenRead(Application.dataPath+"/settings.ini")) {
				using (StreamReader sr = new StreamReader(fs)) {
					string ln = string.Empty;
					while (sr.Peek() != -1) {
						ln = sr.ReadLine();
						string[] b = ln.Split(new char[]{'='});
						switch (b[0]) {
							case "imagesavepath":
								pathIS = b[1];
							break;
							case "imageloadpath":
								pathIL = b[1];
							break;
							case "mapsavepath":
								pathMS = b[1];
							break;
							case "maploadpath":
								pathML = b[1];
							break;
							case "surfsavepath":
								pathSS = b[1];
							break;
							case "surfloadpath":
								pathSL = b[1];
							break;
						}
					}
				}
			}
		} else SaveSettings();	// save defaults if file doesn't exist
	}
	
	/// <summary>
	/// Rewrites all six keys in the key=value form `LoadSettings` parses, replacing any existing
	/// file.
	/// </summary>
	void SaveSettings () {
		if (File.Exists(Application.dataPath+"/settings.ini")) File.Delete(Application.dataPath+"/settings.ini");
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("imagesavepath="+pathIS);
		sb.AppendLine("imageloadpath="+pathIL);
		sb.AppendLine("mapsavepath="+pathMS);
		sb.AppendLine("maploadpath="+pathML);
		sb.AppendLine("surfsavepath="+pathSS);
		sb.AppendLine("surfloadpath="+pathSL);
		File.WriteAllText(Application.dataPath+"/settings.ini",sb.ToString());
	}
	
	// Compare loaded surf array dimensions to the heightmap, deleting surfmap if it doesn't match
	void CheckSurfDimensions () {
		if (Map.surfarray==null)	return;	// do nothing if no surf is loaded
		
		// The incoming array is compared with the current surf array. A surf of the same size is
		// kept under the new heightmap. Otherwise all surf data is dropped, the preview goes back
		// to the heightmap, and the mesh is set to material 2, one of the three offered without a
		// surf.
		if (Importer.loadingarray.GetLength(0)==Map.surfarray.GetLength(0) && Importer.loadingarray.GetLength(1) == Map.surfarray.GetLength(1)) {
			Debug.Log("Surf array is correct size, leaving.");
		} else {
			Debug.Log("Clearing mismatched surf array.");
			surfdisplaymode = 0;
			mesh.mat = 2;
			Map.surfarray = null;
			Map.surftexture = null;
			Map.surfmap = null;
		}
	}
	
	void OnGUI () {	
		// Status box at bottom left, e.g. "256x128 heightmap" built from `GetLength(0)` x
		// `GetLength(1)`.
		GUI.Box (new Rect(0,Screen.height-25,150,25), new GUIContent(Map.heightarray!=null ? Map.heightarray.GetLength(0)+"x"+Map.heightarray.GetLength(1)+" heightmap" : "no heightmap loaded", string.Empty));
		
		if (help) {		// Help display
			GUI.BeginGroup(new Rect(Screen.width-400,0,400,Screen.height));
			GUI.Box (new Rect(0,0,400,Screen.height),"LRR Heightmap Converter Beta\r\n"+"belradex");
			GUI.Label(new Rect(0,50,400,400),"  Controls:\r\nWASD/Click on map == move camera\r\nArrow keys == rotate camera\r\nPGUP/PGDN/Mousewheel == zoom\r\n\r\n  Config Files:\r\nsettings.ini == default file paths\r\nsurfdefs.ini == \"radar mode\" colors for surf maps\r\nsurftextures.ini == textures for surf maps (currently must be PNG/JPG and 64x64!)\r\nDelete any config file to reset it with default values.");
			if (GUI.Button(new Rect(0,0,60,45),new GUIContent("RRU\r\ntopic"))) Application.OpenURL("http://www.rockraidersunited.org/topic/5040-heightmap-converter/");
			// Re-reads all three config files and rebuilds the surf map so that changed colours
			// show at once.
			if (GUI.Button(new Rect(340,0,60,45),new GUIContent("Refresh\r\nsettings"))) {
				LoadSettings();
				Importer.LoadSurfDefs(Application.dataPath+"/surfdefs.ini");
				Importer.LoadSurfTextures(Application.dataPath+"/surftextures.ini");
				if (Map.surfarray!=null) Map.UpdateSurfmap();
			}
			GUI.EndGroup();
		} else {
			GUI.Box (new Rect(Screen.width-306,0,306,306),string.Empty);
			// Surf buttons appear only with a heightmap, since the surf loader checks dimensions
			// against `Map.heightarray`.
			if (Map.heightarray!=null) {
				if (Map.surfarray!=null) {
					surfdisplaymode = GUI.Toolbar(new Rect(Screen.width-300,306,200,25), surfdisplaymode, surfmodes);
					if (GUI.Button(new Rect(Screen.width-93,306+25,90,25),"Save surf")) {
						surfsavepath = pathSS;
						mode = 7;
					}	
				}
				if (GUI.Button(new Rect(Screen.width-93,306,90,25),"Load surf")) {
					// The previous preview is cleared so the panel starts on its "No surf map
					// loaded" text.
					Importer.loadingarray = null;
					Importer.loadingtexture = null;
					surfloadpath = pathSL;
					mode = 6;
				}	
			}
			
			// Draw 300x300 displays for heightmap, surfmap, and generated texture
			if (surfdisplaymode==0)	GUI.DrawTexture(new Rect(Screen.width-303,3,300,300),Map.heightmap ?? blank,ScaleMode.ScaleToFit);
			else if (surfdisplaymode==1) GUI.DrawTexture(new Rect(Screen.width-303,3,300,300),Map.surfmap ?? blank,ScaleMode.ScaleToFit);
			else if (surfdisplaymode==2)	GUI.DrawTexture(new Rect(Screen.width-303,3,300,300),Map.surftexture ?? blank,ScaleMode.ScaleToFit);
			
			// Click/drag detection on heightmap area repositions viewer
			if (GUI.RepeatButton( new Rect(Screen.width-303,3,300,300),string.Empty,GUI.skin.label) && Map.heightarray!=null) {
				// Maps the click to [-1,1] around the preview's centre. With a 1000-pixel-wide
				// screen, mouse x 847 gives 0 and 997 gives 1. For y, the distance from the top is
				// clamped to [3,303] and divided by -150, so the top edge gives +1 and the bottom
				// -1.
				float xclick = ( ( Mathf.Clamp( Input.mousePosition.x, Screen.width-303, Screen.width-3) ) -Screen.width+153)/150;
				float yclick = ((Mathf.Clamp(Screen.height-Input.mousePosition.y,3,303))-153)/-150;
				// The longer side of the heightmap sets the scale, so a ScaleToFit preview maps
				// the same way whatever its aspect ratio. With no heightmap loaded, a click does
				// nothing.
				float maxdim = Mathf.Max(Map.heightarray.GetLength(1),Map.heightarray.GetLength(0));
				// With `maxdim` 200, clicks span -10 to 10 on x and z, and the viewer height is
				// fixed at 0.5.
				viewer.transform.position = new Vector3(0.05f*maxdim*xclick,0.5f,0.05f*maxdim*yclick);
			}
		}
		// A toggle drawn in button style whose label switches between "?" and "x".
		help = GUI.Toggle(new Rect(Screen.width-25,Screen.height-25,25,25), help,(help) ? "x" : "?",GUI.skin.button);	// help toggle
		if (previoushelp!=help) {
			previoushelp = help;
			// Opening help closes any open panel, including the file browser.
			if (help) mode = 0;
		}
		
		if (GUI.Button(new Rect(0,0,85,25),new GUIContent("Load image"))) {
			help = false;
			Importer.loadingarray = null;
			Importer.loadingtexture = null;
			imageloadpath = pathIL;
			mode = 1;
		}
		if (GUI.Button(new Rect(90,0,85,25),new GUIContent("Load map"))) {
			help = false;
			Importer.loadingarray = null;
			Importer.loadingtexture = null;
			maploadpath = pathML;
			mode = 3;
		}
		// The close button sits after the last top-bar button: at 360 when the save buttons are
		// shown, otherwise at 180.
		if (mode!=0)	if (GUI.Button(new Rect((Map.heightarray!=null)?360:180,0,25,25),"x")) {
			Importer.loadingarray = null;
			Importer.loadingtexture = null;
			mode = 0;
		}
		if (Map.heightarray!=null) {
			if (GUI.Button(new Rect(180,0,85,25),new GUIContent("Save image"))) {
				help = false;
				imagesavepath = pathIS;
				mode = 4;
			}
			if (GUI.Button(new Rect(270,0,85,25),new GUIContent("Save map"))) {
				help = false;
				mapsavepath = pathMS;
				mode = 5;
			}
			if (loadingmesh) { 
				GUI.Label(new Rect(155,Screen.height-25,85,25),new GUIContent("Loading...",string.Empty));
			} else showmesh = GUI.Toggle(new Rect(155,Screen.height-25,85,25), showmesh,new GUIContent("3D view"));
			if (previous!=showmesh) {
				previous = showmesh;
				loadingmesh = true;
				mesh.StartCoroutine("UpdateMesh");
			}
			if (showmesh) {
				GUI.Label(new Rect(235,Screen.height-25,100,25),"Material:");
				// A material index of 3 or 4 is only selectable here while a surf map is loaded.
				matSelection = GUI.Toolbar (new Rect(295,Screen.height-25,135,25), matSelection, (Map.surfarray!=null) ? matSelector : matSelector2 );
			}
		}
		
		// image loader
		if (mode==1) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			imageloadpath = GUI.TextField(new Rect(0,0,540,20),imageloadpath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			if (GUI.Button(new Rect(540,0,30,20),"->")) {
				// "->" acts only if the file exists: it stores the path, reads the image into the
				// preview array, builds its preview texture and fills the size strings.
				if (File.Exists(imageloadpath)) {
				pathIL = imageloadpath;
				SaveSettings();
				Importer.loadingarray = Importer.ImageToArray(Importer.LoadTexture(imageloadpath));
				Importer.UpdateLoadingtexture();
				resizeXs = Importer.loadingarray.GetLength(0).ToString();
				resizeYs = Importer.loadingarray.GetLength(1).ToString();
				}
			}
			if (Importer.loadingarray!=null){	
				GUI.DrawTexture(new Rect(0,25,300,300),Importer.loadingtexture,ScaleMode.ScaleToFit);
				GUI.Label(new Rect(0,325,70,20),"Preview");
				GUI.Label(new Rect(305,25,170,25),"Image size: "+Importer.loadingarray.GetLength(0)+" x "+Importer.loadingarray.GetLength(1));
				// The surf check runs before the heightmap is replaced, then the preview texture
				// is regenerated and the mesh rebuilt.
				if (GUI.Button(new Rect(0,350,50,25),"LOAD")) {
					CheckSurfDimensions();
					Map.heightarray = Importer.loadingarray;
					Map.UpdateHeightmap();
					loadingmesh = true;
					mesh.StartCoroutine("UpdateMesh");
					mode = 0;
				}
			}else{
				GUI.Label(new Rect(0,25,300,50),"No heightmap loaded.\r\nPress '->' to load from path.\r\nPNG and JPG are supported.");
			}
			GUI.EndGroup();
		} 
		// map loader
		else if (mode==3) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			maploadpath = GUI.TextField(new Rect(0,0,540,20),maploadpath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			if (GUI.Button(new Rect(540,0,30,20),"->")) {
				if (File.Exists(maploadpath)) {
				pathML = maploadpath;
				SaveSettings();
				Importer.loadingarray = Importer.LoadMap(maploadpath,64);
				Importer.UpdateLoadingtexture();
				// Unlike the image loader, the size strings come from the preview texture's
				// dimensions rather than the array's.
				resizeXs = Importer.loadingtexture.width.ToString();
				resizeYs = Importer.loadingtexture.height.ToString();
				}
			}
			if (Importer.loadingarray!=null){	
				GUI.DrawTexture(new Rect(0,25,300,300),Importer.loadingtexture,ScaleMode.ScaleToFit);
				GUI.Label(new Rect(305,25,170,25),"Map size: "+Importer.loadingtexture.width+" x "+Importer.loadingtexture.height);
				GUI.Label(new Rect(0,325,70,20),"Preview");
				if (GUI.Button(new Rect(0,350,50,25),"LOAD")) {
					CheckSurfDimensions();
					Map.heightarray = Importer.loadingarray;
					Map.UpdateHeightmap();
					loadingmesh = true;
					mesh.StartCoroutine("UpdateMesh");
					mode = 0;
				}
			}else{
				GUI.Label(new Rect(0,25,300,50),"No heightmap loaded.\r\nPress '->' to load from path.");
			}
			GUI.EndGroup();
		} 
		// image saver
		else if (mode==4) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			imagesavepath = GUI.TextField(new Rect(0,0,570,20),imagesavepath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			GUI.Label(new Rect(0,25,300,50),"Image is exported in PNG format.");
			// The heightmap texture is regenerated before being encoded, so the PNG reflects the
			// current array.
			if (GUI.Button(new Rect(0,330,50,25),"SAVE")) {
				pathIS = imagesavepath;
				SaveSettings();
				Map.UpdateHeightmap();
				Exporter.ExportTexture(imagesavepath,Map.heightmap.EncodeToPNG());
			}
			GUI.EndGroup();
		} 
		// map saver
		else if (mode==5) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			mapsavepath = GUI.TextField(new Rect(0,0,570,20),mapsavepath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			if (GUI.Button(new Rect(0,330,50,25),"SAVE")) {
				pathMS = mapsavepath;
				SaveSettings();
				Exporter.ExportMap(mapsavepath,1f);
			}
			GUI.EndGroup();
		} 
		// surfmap loader
		else if (mode==6) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			surfloadpath = GUI.TextField(new Rect(0,0,540,20),surfloadpath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			if (GUI.Button(new Rect(540,0,30,20),"->")) {
				if (File.Exists(surfloadpath)) {
				pathSL = surfloadpath;
				SaveSettings();
				Importer.loadingarray = Importer.LoadSurf(surfloadpath);
				Importer.UpdateLoadingSurf();
				}
			}
			if (Importer.loadingarray!=null){	
				GUI.DrawTexture(new Rect(0,25,300,300),Importer.loadingtexture,ScaleMode.ScaleToFit);
				GUI.Label(new Rect(305,25,170,25),"Map size: "+Importer.loadingarray.GetLength(0)+" x "+Importer.loadingarray.GetLength(1));
				GUI.Label(new Rect(0,325,70,20),"Preview");
				// LOAD is offered only when the surf matches the heightmap in both dimensions;
				// material 4 is the fifth entry, which only exists with a surf loaded.
				if (Importer.loadingarray.GetLength(0)==Map.heightarray.GetLength(0) && Importer.loadingarray.GetLength(1) == Map.heightarray.GetLength(1)) {
					if (GUI.Button(new Rect(0,350,50,25),"LOAD")) {
						Map.surfarray = Importer.loadingarray;
						Map.UpdateSurfmap();
						mesh.mat = 4;
						mode = 0;
					}
				} else {
					// The red style is rebuilt every frame while the mismatch warning is shown.
					redlabel = new GUIStyle(GUI.skin.label);
					redlabel.normal.textColor = Color.red;
					GUI.Label(new Rect(0,350,200,25),"Map dimensions do not match!",redlabel);
				}
			}else{
				GUI.Label(new Rect(0,25,300,50),"No surf map loaded.\r\nPress '->' to load from path.");
			}
			GUI.EndGroup();
		} 
		// surfmap saver
		else if (mode==7) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);
			surfsavepath = GUI.TextField(new Rect(0,0,570,20),surfsavepath);
			if (GUI.Button(new Rect(570,0,30,20),"...")) SwitchToFileWindow();
			GUI.Label(new Rect(0,25,300,50),"Image is exported in PNG format.");
			if (GUI.Button(new Rect(0,330,50,25),"SAVE")) {
				pathSS = surfsavepath;
				SaveSettings();
				Exporter.ExportTexture(surfsavepath,Map.surfmap.EncodeToPNG());
			}
			GUI.EndGroup();
		} 
		// file browser
		else if (mode==2) {
			GUI.BeginGroup(new Rect(0,25,600,400));
			GUI.Box(new Rect(0,0,600,400),string.Empty);	
			GUI.Label(new Rect(0,0,600,20),FWpath,GUI.skin.textField);
			// The breadcrumb bar is a horizontal scroll view whose content is as wide as all its
			// buttons together.
			vFWbar = GUI.BeginScrollView(new Rect(0,25,300,45),vFWbar,new Rect(0,0,pathbuttonslength,20));
			
			if (GUI.Button(new Rect(0,0,sizes[0],20),dir.Root.Name)) OpenFolder(dir.Root);
			float barx = sizes[0];
			// Index 0, the root, is drawn above, so the loop starts at 1 and lays the buttons left
			// to right. `barx` accumulates widths: sizes [30,50,40] give x positions 0, 30 and 80.
			for (int i=1; i<paths.Count; barx+=sizes[i++]) if (GUI.Button(new Rect(barx,0,sizes[i],20),paths[i].Name)) OpenFolder(paths[i]);
			
			GUI.EndScrollView();
			
			GUI.Box(new Rect(0,70,300,305),string.Empty);			
			vFWdir = GUI.BeginScrollView(new Rect(0,70,300,305),vFWdir,new Rect(0,0,275,20*folders.Length));	
			for (int i=0; i<folders.Length; i++) if (GUI.Button(new Rect(0,20*i,275,20),folders[i].Name)) OpenFolder(folders[i]);
			GUI.EndScrollView();
			
			GUI.Box(new Rect(300,25,300,350),string.Empty);
			vFWfile = GUI.BeginScrollView(new Rect(300,25,300,350),vFWfile,new Rect(0,0,275,20*files.Length));
			// Clicking a file only selects it into `FWpath`; clicking a folder rebuilds the
			// listing instead.
			for (int i=0; i<files.Length; i++) if (GUI.Button(new Rect(0,20*i,275,20),files[i].Name)) FWpath = files[i].FullName;
			GUI.EndScrollView();
			
			if (GUI.Button(new Rect(0,375,60,25),"Cancel")) mode = filewindowmode;
			// Load hands the chosen path back to the path field of the panel that opened the browser.
			if (GUI.Button(new Rect(65,375,60,25),"Load")) {
				mode = filewindowmode;
				if (mode==1) imageloadpath = FWpath;
				else if (mode==3) maploadpath = FWpath;
				else if (mode==4) imagesavepath = FWpath;
				else if (mode==5) mapsavepath = FWpath;
				else if (mode==6) surfloadpath = FWpath;
				else if (mode==7) surfsavepath = FWpath;
			}
			
			GUI.EndGroup();
		}
	}
	
	/// <summary>
	/// Opens the file browser (mode 2) on the path of the panel that called it, which Cancel and Load
	/// return to.
	/// </summary>
	void SwitchToFileWindow () {
		filewindowmode = mode;
		// The array is indexed by mode to pick the calling panel's path field; slots 0 and 2 are
		// null because neither is a panel with a path.
		FWpath = new string[]{null,imageloadpath,null,maploadpath,imagesavepath,mapsavepath,surfloadpath,surfsavepath}[mode];
		BuildFileWindow();
		mode = 2;
	}
	
	void OpenFolder (DirectoryInfo folder) {
		FWpath = folder.FullName;
		BuildFileWindow();
	}
	
	/// <summary>
	/// Turns `FWpath` into a folder listing. It trims any trailing separator, climbs to the nearest
	/// existing directory, lists its subfolders and files, and builds the breadcrumb from the root
	/// down to that folder.
	/// </summary>
	void BuildFileWindow () {
		driveletter = false;
		float tempsize;
		
		string path;
		
		// `GetDirectoryName` is null for a root such as "C:\". Trimming a trailing separator makes
		// the climb below go to the real parent rather than returning the same folder.
		if (Path.GetDirectoryName( FWpath )==null) {
			path = FWpath;
			driveletter = true;
		} else if (FWpath.EndsWith("/")||FWpath.EndsWith("\\")) path = FWpath.Substring(0,FWpath.Length-1);
		else path = FWpath;
		
		paths = new List<DirectoryInfo>();
		sizes = new List<float>();

		try{
			// A file path climbs to its folder and a missing path to its nearest existing
			// ancestor. Running out of parents, or a path `Path` rejects by throwing, falls back
			// to `Application.dataPath`.
			while (!Directory.Exists(path)) {
				path = Path.GetDirectoryName(path);
				if (path==null) path = Application.dataPath;
			}
		} catch {
			path = Application.dataPath;
		}
		
		dir = new DirectoryInfo(path);
		folders = dir.GetDirectories();
		files = dir.GetFiles();
		DirectoryInfo root = dir.Root;
		tempsize = GUI.skin.button.CalcSize(new GUIContent(root.Name)).x;
		pathbuttonslength = tempsize;
		paths.Insert(0,root);
		sizes.Insert(0,tempsize);
		
		if (dir.Parent==null) return;	// dir is the root, which stands on the bar alone
		tempsize = GUI.skin.button.CalcSize(new GUIContent(dir.Name)).x;
		pathbuttonslength += tempsize;
		paths.Insert(1,dir);
		sizes.Insert(1,tempsize);
		
		// Each ancestor is inserted at index 1, which pushes the later ones right. For C:\a\b the
		// list grows to [C:\, b], then [C:\, a, b].
		for (DirectoryInfo thispath = dir.Parent;
		thispath.FullName != root.FullName && Path.GetDirectoryName(thispath.FullName)!=null;
		thispath = thispath.Parent )  
		{
			tempsize = GUI.skin.button.CalcSize(new GUIContent(thispath.Name)).x;
			pathbuttonslength += tempsize;
			paths.Insert(1,thispath);
			sizes.Insert(1,tempsize);
		}
	}
}
