/*
 * Measures frame rate and shows it in a draggable IMGUI window with device info, plus an optional
 * Vectrosity overlay beside it. Update sums per-frame rates. Every 0.3 seconds the FPS coroutine
 * averages that sum, resets it, counts the result into an eight-bucket histogram and writes it
 * into a 30-slot ring buffer. When Start found a main camera, UpdateGraph redraws the line graph,
 * grid lines and histogram bars from that buffer, placed relative to startRect. OnGUI keeps
 * startRect updated as the window is dragged. The window's Graph button toggles the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Vectrosity;

[AddComponentMenu("Utility/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	public Rect startRect = new Rect(200, 10, 200, 400); // The rect the window is initially displayed at.
	public bool updateColor = true; // Do you want the color to change if the FPS gets low
	public bool allowDrag = true; // Do you want to allow the dragging of the FPS window
	private float frequency = 0.3F; // The update frequency of the fps
	public int nbDecimal = 1; // How many decimal do you want to display


	// Graph vars
	private int _fixedSize = 30;
	/// <summary>
	/// Horizontal pixels between consecutive samples, so 30 samples span 300 pixels.
	/// </summary>
	private float _xScale = 10f;
	/// <summary>
	/// Vertical pixels per FPS; 30 FPS plots 60 pixels high, and the grid lines at 0 to 80 pixels
	/// mark 0 to 40 FPS.
	/// </summary>
	private float _yScale = 2f;
	
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private Color color = Color.white; // The color of the GUI, depending of the FPS ( R <= 25, Y > 25, G >= 35 )
	private string sFPS = ""; // The fps formatted into a string.
	private float currentFPS;
	private GUIStyle style; // The style the text will be displayed at, based en defaultSkin.label.
	private GUIStyle _graphStyle;
	
	private bool _showGraph;
	private VectorLine _graph;
	private VectorLine _barLine00;
	private VectorLine _barLine01;
	private VectorLine _barLine02;
	private VectorLine _barLine03;
	private VectorLine _barLine04;
	private VectorLine[] _histogramBars;
	private float[] _histogramCounts;
	private GameObject _holder;
	
	private bool _hasVectorCamera;
	private Material _lineMaterial;
	/// <summary>
	/// Ring buffer slot of the newest sample; the FPS coroutine increments it modulo _fixedSize
	/// before writing.
	/// </summary>
	private int _lastEntryIndex;
	/// <summary>
	/// Divisor for histogram bar lengths; starting at 1 keeps it non-zero, so after n samples it
	/// equals n+1.
	/// </summary>
	private float _samples = 1;
	/// <summary>
	/// Ring buffer of recent samples; after Start only the y values change.
	/// </summary>
	private Vector2[] _pointArray;
	/// <summary>
	/// One colour per line segment, hence one fewer than points.
	/// </summary>
	private Color[] _colorsArray;
	
	public static string exceptionStack = string.Empty;
	
	void Start()
	{
		Camera vectorCamera = Camera.main;
		// Allocated even without a camera because the FPS coroutine always counts into it.
		_histogramCounts = new float[8];
		// Without a main camera no vector lines are created and _hasVectorCamera stays false, so
		// only the IMGUI window works.
		if(vectorCamera != null)
		{
			_holder = new GameObject("FPSGraphHolder");
			
			_hasVectorCamera = true;
			VectorLine.SetCamera (vectorCamera);
			_pointArray = new Vector2[_fixedSize];
			_colorsArray = new Color[_fixedSize -1];
			for (int i = 0; i < _fixedSize; ++i)
			{
				_pointArray[i] = new Vector2(i *_xScale, 0f);
				
				if(i < _fixedSize-1)
				{
					_colorsArray[i] = Color.white;
				}
			}
			
			_lastEntryIndex = _fixedSize; // since we increment, it's the same as -1
			
			_lineMaterial = Resources.Load("SoildLineRadius") as Material;
			
			// The graph gets its own points array; UpdateGraph copies _pointArray into it in
			// chronological order, keeping buffer order and drawn order separate.
			_graph = new VectorLine("FPSgraph",new Vector2[_fixedSize], _lineMaterial, 2.0F, LineType.Continuous);
			_graph.vectorObject.transform.parent = _holder.transform;
			_graph.vectorObject.transform.localPosition = Vector3.zero;
			_graph.vectorObject.transform.localScale = Vector3.one;
			_graph.joins = Joins.Weld;
			_graph.maxWeldDistance = 0.1f;
			_graph.SetTextureScale(0.01f);
			_graph.SetColors (_colorsArray);
			
			float lineWidth = _fixedSize * _xScale;
			
			// Horizontal grid lines every 10 FPS from 0 to 40, each as wide as the graph.
			_barLine00 = new VectorLine("FPSgraphLine00",new Vector2[]{new Vector2(0f, (0f) ), new Vector2(lineWidth, (0f) )} ,_lineMaterial, 2.0F, LineType.Continuous);
			_barLine01 = new VectorLine("FPSgraphLine01",new Vector2[]{new Vector2(0f, (10f *_yScale) ), new Vector2(lineWidth, (10f *_yScale) )} ,_lineMaterial, 2.0F, LineType.Continuous);
			_barLine02 = new VectorLine("FPSgraphLine02",new Vector2[]{new Vector2(0f, (20f *_yScale) ), new Vector2(lineWidth, (20f *_yScale) )} ,_lineMaterial, 2.0F, LineType.Continuous);
			_barLine03 = new VectorLine("FPSgraphLine03",new Vector2[]{new Vector2(0f, (30f *_yScale) ), new Vector2(lineWidth, (30f *_yScale) )} ,_lineMaterial, 2.0F, LineType.Continuous);
			_barLine04 = new VectorLine("FPSgraphLine04",new Vector2[]{new Vector2(0f, (40f *_yScale) ), new Vector2(lineWidth, (40f *_yScale) )} ,_lineMaterial, 2.0F, LineType.Continuous);
			
			_barLine00.SetColor(Color.grey);
			_barLine01.SetColor(Color.grey);
			_barLine02.SetColor(Color.grey);
			_barLine03.SetColor(Color.grey);
			_barLine04.SetColor(Color.grey);
			
			_barLine00.vectorObject.transform.parent = _holder.transform;
			_barLine01.vectorObject.transform.parent = _holder.transform;
			_barLine02.vectorObject.transform.parent = _holder.transform;
			_barLine03.vectorObject.transform.parent = _holder.transform;
			_barLine04.vectorObject.transform.parent = _holder.transform;
			
			
			_histogramBars = new VectorLine[8];
			for(int i = 0; i < _histogramBars.Length; ++i)
			{
				// Each bar starts one pixel long and is repositioned on every UpdateGraph; width
				// 10 makes it a thick band.
				_histogramBars[i] = new VectorLine("Histo" + i, new Vector2[]{new Vector2(0f, 5f + (i*10) ), new Vector2(1f, 5f + (i*10))} ,_lineMaterial, 10, LineType.Discrete);
				_histogramBars[i].vectorObject.transform.parent = _holder.transform;
				_histogramBars[i].vectorObject.transform.localPosition = Vector3.zero;
				_histogramBars[i].vectorObject.transform.localScale = Vector3.one;
				_histogramBars[i].SetColor(Color.blue);
			}
			
		}
		// Started outside the camera check so the FPS text updates either way.
		StartCoroutine(FPS());
	}
	
	void Update()
	{
		// Time.deltaTime is scaled by timeScale, so multiplying back gives the real rate; for
		// example, a 0.02 s real frame at timeScale 0.5 has deltaTime 0.01 and adds 0.5/0.01 = 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
	}
	
	void ResetHistogram()
	{
		// Clearing counts and restarting the divisor makes bar lengths cover only samples after
		// the reset.
		_histogramCounts = new float[8];
		_samples = 1f;
	}
	
	IEnumerator FPS()
	{
		// Infinite loop executed every "frenquency" secondes.
		while (true)
		{
			// Update the FPS
			currentFPS = accum/frames;
			// The decimal count is clamped to 0–10 to build a format string such as "f1".
			sFPS = currentFPS.ToString("f" + Mathf.Clamp(nbDecimal, 0,10));
			
			//Update the color
			color = (currentFPS >= 35) ? Color.green : ((currentFPS > 25) ? Color.yellow : Color.red);
			
			// Reset so the next average covers only the next interval; for example, 15 frames
			// summing to 750 gave 50 FPS.
			accum = 0.0F;
			frames = 0;
			
			// Buckets are 5 FPS wide up to 35; 27 FPS lands in bucket 5, and anything at or above
			// 35 lands in bucket 7.
			if(currentFPS >= 35) 				{_histogramCounts[7] += 1;}
			else if(currentFPS >= 30) 	{_histogramCounts[6] += 1;}
			else if(currentFPS >= 25)	 	{_histogramCounts[5] += 1;}
			else if(currentFPS >= 20)		{_histogramCounts[4] += 1;}
			else if(currentFPS >= 15)		{_histogramCounts[3] += 1;}
			else if(currentFPS >= 10)		{_histogramCounts[2] += 1;}
			else if(currentFPS >= 5)		{_histogramCounts[1] += 1;}
			else if(currentFPS >= 0)		{_histogramCounts[0] += 1;}
			
			++_samples;
			
			// update graph
			++_lastEntryIndex;
			// Wraps to 0 after slot 29, overwriting the oldest sample.
			_lastEntryIndex = _lastEntryIndex % _fixedSize;
			// _pointArray exists only when Start found a camera.
			if(_pointArray != null)
			{
				// Stored already scaled to pixels.
				_pointArray[_lastEntryIndex].y = currentFPS * _yScale;
			}
			
			if(_hasVectorCamera)
			{
				UpdateGraph();
			}
			
			// WaitForSeconds uses scaled time, so the interval stretches when timeScale is below
			// 1.
			yield return new WaitForSeconds(frequency);
		}
	}
	
	
	void OnGUI()
	{
		// Copy the default label skin, change the color and the alignement
		if(style == null)
		{
			// Built here, lazily, because GUI.skin may only be used inside OnGUI.
			style = new GUIStyle(GUI.skin.label);
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
			
			_graphStyle = new GUIStyle(GUI.skin.label);
			_graphStyle.normal.textColor = Color.grey;
			_graphStyle.alignment = TextAnchor.UpperLeft;
			
		}
		
		bool buttonClicked = false;
		
		// Debug buttons sit left of the FPS window and follow it when it is dragged.
		buttonClicked = GUI.Button(new Rect(startRect.x - 120, startRect.y, 60, 30), "Local");
		if(buttonClicked)
		{
			CrossComs.ScheduleNotification("test_15s", 1, "view", "75a23e579000f78e77fcd5ddf4c128f4", 15);
			CrossComs.ScheduleNotification("test_30s", 1, "view", "75a23e579000f78e77fcd5ddf4c128f4", 30);
			CrossComs.ScheduleNotification("test_60s", 1, "view", "75a23e579000f78e77fcd5ddf4c128f4", 60);
			
		}
		
		buttonClicked = GUI.Button(new Rect(startRect.x - 180, startRect.y, 60, 30), "Clear");
		if(buttonClicked)
		{
			LocalNotificationManager.ClearLocalNotifications();
			
		}
		
		if(_showGraph)
		{
			
			GUI.color = Color.grey;
			// Axis labels 20 pixels apart, matching the grid spacing of 10 FPS times _yScale,
			// placed above the window's top edge.
			GUI.Label(new Rect(startRect.x-400, startRect.y-12, 30, 20), "0", _graphStyle);
			GUI.Label(new Rect(startRect.x-400, startRect.y-32, 30, 20), "10", _graphStyle);
			GUI.Label(new Rect(startRect.x-400, startRect.y-52, 30, 20), "20", _graphStyle);
			GUI.Label(new Rect(startRect.x-400, startRect.y-72, 30, 20), "30", _graphStyle);
			GUI.Label(new Rect(startRect.x-400, startRect.y-92, 30, 20), "40", _graphStyle);
			
			// Reset clears only the histogram; the line graph keeps its samples.
			buttonClicked = GUI.Button(new Rect(startRect.x - 70, startRect.y - 120, 100, 30), "Reset");
			if(buttonClicked)
			{
				ResetHistogram();
				
			}
		}
		
		
		
		
		// Update color when needed
		GUI.color = (updateColor) ? color : Color.white;
		// Draw the window
		startRect = GUI.Window(0,startRect, DoMyWindow, "");
	}
	
	/// <summary>
	/// Does nothing while the overlay is hidden, though samples keep being recorded.
	/// </summary>
	void UpdateGraph()
	{
		if(_showGraph)
		{
			
			_barLine00.Draw();
			_barLine01.Draw();
			_barLine02.Draw();
			_barLine03.Draw();
			_barLine04.Draw();
			
			int arrayIndex = 0;
			for (int i = 0; i < _fixedSize; ++i)
			{
				// Starts one past the newest slot, at the oldest sample; with the newest at slot
				// 4, i = 0 reads slot 5, i = 25 reads slot 0 and i = 29 reads slot 4.
				arrayIndex = (i + _lastEntryIndex + 1) % _fixedSize;
				_graph.points2[i].x = i * _xScale;
				_graph.points2[i].y = _pointArray[arrayIndex].y;
				// Segment i takes the colour of its starting sample; values of 1 or less, such as
				// unfilled slots, keep their previous colour.
				if(i < _fixedSize-1 && _pointArray[arrayIndex].y > 1f)
				{
					_colorsArray[i] = (_pointArray[arrayIndex].y >= 35)  ? Color.green : (_pointArray[arrayIndex].y > 25) ? Color.yellow : Color.red;
				}
			}
			_graph.SetColors(_colorsArray);
			
			// GUI y runs down from the top while vector coordinates run up from the bottom, so
			// Screen.height - startRect.y maps the window top into that space; every line shares
			// this origin 380 pixels left of the window.
			_graph.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_barLine00.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_barLine01.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_barLine02.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_barLine03.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_barLine04.vectorObject.transform.localPosition = new Vector3((startRect.x - 380), (int)Screen.height - startRect.y, 0f);
			_graph.Draw();
			
			
			// Bar i sits 11.2 pixels above bar i-1, and its length is the bucket's share of
			// samples times 100; 3 counts with _samples at 10 gives 30 pixels.
			for(int i = 0; i < _histogramCounts.Length; ++i)
			{
				_histogramBars[i].points2[0].x = startRect.x - 70;
				_histogramBars[i].points2[0].y = (int)Screen.height - startRect.y + i*11.2f + 2;
				_histogramBars[i].points2[1].x = startRect.x - 70 + (((_histogramCounts[i]) / _samples) * 100);
				_histogramBars[i].points2[1].y = (int)Screen.height - startRect.y + i* 11.2f + 2;
				_histogramBars[i].Draw();
			}
			
		}
	}
	
	// Make the contents of the window
	void DoMyWindow(int windowID)
	{
		bool buttonClicked = false;
		
		// create the button event to show the graphs
		buttonClicked = GUI.Button(new Rect(0,0,60,30), "Graph");
		if(buttonClicked && _hasVectorCamera)
		{
			// Flips every overlay object together so graph, grid and bars stay in step.
			_showGraph = !_showGraph;
			// The vector lines exist only when Start found a main camera, hence the check above.
			_graph.vectorObject.SetActive(_showGraph);
			
			_barLine00.vectorObject.SetActive(_showGraph);
			_barLine01.vectorObject.SetActive(_showGraph);
			_barLine02.vectorObject.SetActive(_showGraph);
			_barLine03.vectorObject.SetActive(_showGraph);
			_barLine04.vectorObject.SetActive(_showGraph);
			for(int i = 0; i < _histogramCounts.Length; ++i)
					{_histogramBars[i].vectorObject.SetActive(_showGraph);}
		}
		
		
		// Rows are spaced 30 pixels apart, but the OS row gets 70 pixels of height for long
		// strings.
		GUI.Label(new Rect(5, 0, startRect.width - 5, 30),  sFPS+" FPS", style);
		GUI.Label(new Rect(5, 30, startRect.width - 5, 30),  "Model: "+SystemInfo.deviceModel, style);
		GUI.Label(new Rect(5, 60, startRect.width - 5, 30), "Memory: " +  SystemInfo.systemMemorySize, style);
		GUI.Label(new Rect(5, 90, startRect.width - 5, 30), "Graphics: "+SystemInfo.graphicsMemorySize, style);
		GUI.Label(new Rect(5, 110, startRect.width - 5, 70), "OS: "+SystemInfo.operatingSystem, style);
		GUI.Label(new Rect(5, 170, startRect.width - 5, 30), "W: "+ (int)Screen.width + " H: " + (int)Screen.height, style);
		// Make the window draggable
		if(allowDrag) GUI.DragWindow(new Rect(0,0,Screen.width,Screen.height));
	}
}
