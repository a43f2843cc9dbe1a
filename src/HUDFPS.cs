using System.Collections;
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	[System.NonSerialized]
	public Rect startRect = new Rect(10,10, 130, 80); // The rect the window is initially displayed at.

	[System.NonSerialized]
	public bool updateColor = true; // Do you want to update the color of the FPS label every second (may generate garbage)
	[System.NonSerialized]
	public float frequency = 0.5F; // The update frequency of the fps
	
	private Color color = Color.white;
	private string sFPS = string.Empty;
	private string sHeap = string.Empty;
	private string sMem = string.Empty;
	private GUIStyle labelStyle;

	private float accum = 0f; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval

	private Rect labelRect;
	private Rect heapLabelRect;
	private Rect memLabelRect;
	private Rect dragRect;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		// Deactivating here means Start never runs, so the FPS coroutine never starts in release
		// builds.
		if( !Debug.isDebugBuild )
			gameObject.SetActive(false);

		labelRect = new Rect (0, -20, startRect.width, startRect.height);
		heapLabelRect = new Rect (0, 0, startRect.width, startRect.height);
		memLabelRect = new Rect (0, 20, startRect.width, startRect.height);
		// The drag area covers the whole screen rect, so the window can be dragged from any point
		// inside it.
		dragRect = new Rect (0, 0, Screen.width, Screen.height);
	}
	
	void Start()
	{
		StartCoroutine(FPS());
	}
	
	void Update()
	{
		// Each frame adds timeScale / deltaTime, e.g. 1 / 0.02 = 50. While timeScale is 0 every
		// frame adds 0, so the reading drops to 0.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}
	
	IEnumerator FPS()
	{
		// Infinite loop executed every "frenquency" secondes.
		while (true)
		{
			// Update the FPS
			float fps = accum / frames;
			// Clamp(1, 0, 10) is 1, giving format "f1" (one decimal). The heap line below uses
			// "f3".
			sFPS = fps.ToString("f" + Mathf.Clamp(1, 0, 10)) + " FPS";
			
			// 30 and above is green, above 10 is red, and 10 or below, or NaN, is yellow.
			color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);
			
			accum = 0.0F;
			frames = 0;

			// Bytes to MB, e.g. 5242880 gives "Heap: 5.000Mb".
			sHeap = "Heap: " + ( (System.GC.GetTotalMemory(false) / 1024.0f / 1024.0f) ).ToString("f" + Mathf.Clamp(3, 0, 10)) + "Mb";
			
			yield return new WaitForSeconds(frequency);
		}
	}
	
	void OnGUI()
	{
		// Copy the default label skin, change the color and the alignement
		if (labelStyle == null)
		{
			labelStyle = new GUIStyle(GUI.skin.label);
			labelStyle.normal.textColor = Color.white;
			labelStyle.alignment = TextAnchor.MiddleCenter;
		}
		
		GUI.color = updateColor ? color : Color.white;
		// The returned rect is stored so a drag persists across frames.
		startRect = GUI.Window(0, startRect, DoMyWindow, "");
	}
	
	void DoMyWindow(int windowID)
	{
		GUI.Label(labelRect, sFPS, labelStyle);
		GUI.Label(heapLabelRect, sHeap, labelStyle);
		GUI.Label(memLabelRect, sMem, labelStyle);
		GUI.DragWindow(dragRect);
	}
}
