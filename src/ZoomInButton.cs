/*
 * Zoom toggle for a match view: Show arms the button, and OnZoomClick and OnBack switch zoomedIn
 * and notify the stored delegate. While zoomed, Update eases the main camera toward zoomInPos, and
 * a held touch places the broom marker on the floor plane and sends it to the match. mainCamera2
 * is active only while not zoomed. A one-time tutorial coroutine guides the player through zooming
 * and placing a marker.
 */
using UnityEngine;
using System.Collections;

public class ZoomInButton : MonoBehaviour
{
	public MatchUI ui;
	public delegate void OnZoomEvent( bool zoomedIn );
	public Transform broomMarker;
	public Transform zoomInPos;
	public float zoomInFov=25.0f;
	protected Plane floor;
	public float camSpeed;
	public GameObject mainCamera2;
	public CameraBehaviour mainCamera;
	public GameObject backButton;
	public GameObject zoomButton;
	public UIWidget zoomButtonSprite;
	private OnZoomEvent eventDelegate;
	private bool initialized;
	private int countFromShow;
	private bool inTutorial_;
	private bool inTutorial
	{
		get
		{
			return inTutorial_;
		}
		set
		{
			inTutorial_=value;
			// This is mirrored to ui.isInTutorial, which canStartTutorial also checks.
			ui.isInTutorial=value;
		}
	}
	public bool zoomedIn{get;protected set;}

	private void Init()
	{
		// If Show runs before Awake, activating the object triggers Awake, and without this flag a
		// second Init would deactivate the object again.
		if(initialized)
			return;
		floor = new Plane( Vector3.up, Vector3.zero );
		gameObject.SetActive( false );
		mainCamera2.SetActive( false );
		initialized=true;
	}

	void Awake()
	{
		Init();
	}

	public void Show( OnZoomEvent eventDelegate )
	{
		Init();
		this.eventDelegate=eventDelegate;
		gameObject.SetActive( true );
		zoomedIn=false;
		UpdateDisplay();
		if( canStartTutorial )
			StartTutorial();
		countFromShow=0;
		AdjustCamera2Size();
	}

	void AdjustCamera2Size()
	{
		Rect r = mainCamera2.GetComponent<Camera>().rect;
		Vector3[] corners=zoomButtonSprite.worldCorners;
		// Width becomes the viewport x of the button's top-right corner; with rect.x at 0 and the
		// corner at 0.3 of screen width, the camera covers the left 0.3.
		r.width=UICamera.mainCamera.WorldToViewportPoint(corners[2]).x;
		mainCamera2.GetComponent<Camera>().rect=r;
	}

	bool canStartTutorial
	{
		get
		{
			return GGPlayerSettings.instance.Model.markTutorialShownTimes<1
				&& !ui.isInTutorial
				&& ui.match.thrown.Count >= 2;
		}
	}

	void StartTutorial()
	{
		StopAllCoroutines();
		StartCoroutine( DoTutorial() );
	}

	IEnumerator DoTutorial()
	{
		inTutorial=true;
		// Each pass points at the zoom button and waits for zoom, then points at the court center
		// spot until a press; leaving zoom without a press restarts from the button.
		while(true)
		{
			ui.handPointer.Show(1.0f);
			ui.handPointer.PointTo(zoomButtonSprite);
			ui.handPointer.StartPointing( 1.0f );
			while(!zoomedIn)
				yield return null;
			ui.handPointer.Hide();
			yield return new WaitForSeconds(0.5f);
			ui.handPointer.Show(1.0f);
			ui.handPointer.PointToScreen(mainCamera.GetComponent<Camera>().WorldToScreenPoint(Vector3.forward*CCourt.playSide*CCourt.halphLengthToCenter));
			ui.handPointer.SetTextDisplay("Put Marker");
			ui.handPointer.StartPointing( 1.5f );
			while(zoomedIn && !InputControl.mouseButton)
			{
				ui.handPointer.PointToScreen(mainCamera.GetComponent<Camera>().WorldToScreenPoint(Vector3.forward*CCourt.playSide*CCourt.halphLengthToCenter));
				yield return null;
			}
			// Only a press ends the tutorial and records it in the saved settings.
			if(InputControl.mouseButton)
			{
				ui.handPointer.Hide();
				inTutorial=false;
				ui.textBubble.Show("Marker helps yout to aim!", 1);
				GGPlayerSettings.instance.Model.markTutorialShownTimes++;
				GGPlayerSettings.instance.Save();
				yield break;
			}
		}
	}

	public void Hide()
	{
		// This hides the button without calling the delegate.
		zoomedIn=false;
		gameObject.SetActive( false );
		if( inTutorial )
		{
			ui.handPointer.Hide();
			inTutorial=false;
		}
		mainCamera2.SetActive( false );
		StopAllCoroutines();
	}

	public void OnZoomClick()
	{
		zoomedIn=true;
		mainCamera.StopFollowing();
		if(eventDelegate!=null)
			eventDelegate(zoomedIn);
		UpdateDisplay();
	}

	void UpdateDisplay()
	{
		backButton.SetActive(zoomedIn);
		zoomButton.SetActive(!zoomedIn);
		mainCamera2.SetActive(!zoomedIn);
	}

	public void OnBack()
	{
		zoomedIn=false;
		mainCamera.StopFollowing();
		UpdateDisplay();
		if(eventDelegate!=null)
			eventDelegate(zoomedIn);
	}
	
	public void Update()
	{
		if(zoomedIn)
		{
			// Lerp by deltaTime·camSpeed eases the camera toward the target; once that product
			// reaches 1, the camera snaps there.
			mainCamera.transform.position=Vector3.Lerp(mainCamera.transform.position, zoomInPos.position, Time.deltaTime*camSpeed);
			mainCamera.transform.rotation=Quaternion.Lerp(mainCamera.transform.rotation, zoomInPos.rotation, Time.deltaTime*camSpeed);
			if(InputControl.mouseButton)
			{
				Vector3 screenPoint = Input.mousePosition;
				// The ray starts above the touch point by half of YDPI, at least 40 pixels: YDPI
				// 160 gives 80, and YDPI 60 gives 40.
				Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(screenPoint+Vector3.up*Mathf.Max((GGScreenMetrics.instance.YDPI/2.0f),40.0f));
				float enter;
				if (floor.Raycast(ray, out enter))
				{
					var hitPoint = ray.GetPoint(enter);
					broomMarker.gameObject.SetActive(true);
					broomMarker.position=hitPoint;
					ui.match.SendBroomMarkerUpdate(hitPoint, true);
					if(GGPlayerSettings.instance.Model.markTutorialShownTimes==0)
					{
						ui.textBubble.Show("Marker helps yout to aim!", 1.5f);
						GGPlayerSettings.instance.Model.markTutorialShownTimes++;
						GGPlayerSettings.instance.Save();
					}
				}
			}
		}
		else
		{
			countFromShow++;
			// The camera is resized on the first four non-zoomed frames after Show, so its rect
			// follows the button if the button's corners move during those frames.
			if(countFromShow<=4)
				AdjustCamera2Size();
		}
	}
}
