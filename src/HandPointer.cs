/*
 * Animates a tutorial hand sprite that points at UI widgets or screen positions. A single height
 * value from 0 to 1 drives the hand's scale and offset, the pointer's scale and fade, and the
 * shadow's offset and fade. Update re-applies that height every frame, and after ChangeHeight it
 * eases the height from one value to another. StartPointing loops ChangeHeight between 1 and 0 so
 * the hand taps, and Hide ends that loop.
 */
using UnityEngine;
using System.Collections;

public class HandPointer : MonoBehaviour {

    public UISprite hand;
    public UISprite pointer;
    public UISprite handShadow;

    public float scaleWhenHigh = 1.2f;
    public float pointerScaleWhenHeigh;
    public Vector3 distanceWhenHight = new Vector3(1f, 1f, 0f);
    public Vector3 shadowDistanceWhenHight = new Vector3(1f, 1f, 0f);

    public float pointerAlpha = 0.5f;
    public float shadowAlpha = 0.3f;

    public GameObject textDisplayContainer;
    public UILabel text;


    public float height{ get; protected set; }

    void Awake() {
        Init();
    }

    bool inited = false;
    /// <summary>
    /// Runs once, so the hand starts hidden with its text container off until Show.
    /// </summary>
    void Init() {
        if(inited) {
            return;
        }

        gameObject.SetActive(false);
        HideNameDisplay();

        inited = true;
    }

	public void Show(float height) {
        Init();
        Debug.Log("Show hand");
		gameObject.SetActive(true);
        SetHeight(height);
        HideNameDisplay();
	}

    public void Hide() {
        StopAllCoroutines();
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Example with height 0.5 and scaleWhenHigh 1.2: hand and shadow scale to 1.1 and the pointer
    /// alpha is half of pointerAlpha. Zeroing x and y before adding keeps z and stops offsets
    /// piling up across calls; the shadow offset is added on top of the hand's, so the shadow
    /// trails further as the hand rises.
    /// </summary>
    void SetHeight(float height) {

        this.height = height;

        Vector3 newScale = Vector3.Lerp(Vector3.one, new Vector3(scaleWhenHigh, scaleWhenHigh, 1f), height);
        hand.cachedTransform.localScale = newScale;
        handShadow.cachedTransform.localScale = Vector3.Lerp(Vector3.one, new Vector3(scaleWhenHigh, scaleWhenHigh, 1f), height);

        Vector3 pos = hand.cachedTransform.localPosition;
        pos.x = pos.y = 0;
        pos += Vector3.Lerp(Vector3.zero, distanceWhenHight, height);
        hand.cachedTransform.localPosition = pos;

        pointer.cachedTransform.localScale = Vector3.one * Mathf.Lerp(1f, pointerScaleWhenHeigh, height);
        pointer.alpha = Mathf.Lerp(pointerAlpha, 0f, height);

        pos += Vector3.Lerp(Vector3.zero, shadowDistanceWhenHight, height);
        handShadow.cachedTransform.localPosition = pos;
        handShadow.alpha = Mathf.Lerp(shadowAlpha, 0f, height);
    }

    /// <summary>
    /// Averages the widget's world corners to find its center and moves only x and y there, keeping
    /// the hand's depth.
    /// </summary>
    public void PointTo(UIWidget widget) {
        Vector3[] widgetCorners = widget.worldCorners;
        float avarageX = 0, averageY = 0;
        foreach (Vector3 corner in widgetCorners) {
            avarageX += corner.x;
            averageY += corner.y;
        }
        avarageX /= widgetCorners.Length;
        averageY /= widgetCorners.Length;
        Vector3 pos = transform.position;
        pos.x = avarageX;
        pos.y = averageY;
        transform.position = pos;
    }

    public void PointToScreen(Vector3 screenPos) {
        // z is kept so the hand stays at its own UI depth.
        Vector3 worldPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        worldPos.z = transform.position.z;
        transform.position = worldPos;
    }

    public void StartPointing(float duration) {
        StopAllCoroutines();
        StartCoroutine(DoStartPointing(duration));
    }

    /// <summary>
    /// Each half waits the same duration that Update uses to ease, so one tap cycle lasts two
    /// durations; the loop ends only through StopAllCoroutines.
    /// </summary>
    IEnumerator DoStartPointing(float duration) {
        while(true) {
            ChangeHeight(1f, 0f, duration);
            yield return new WaitForSeconds(duration);
            ChangeHeight(0f, 1f, duration);
            yield return new WaitForSeconds(duration);
        }
    }

    float time;
    float duration;
    float startHeight;
    float endHeight;
    bool changingHegiht = false;
    /// <summary>
    /// Only records the animation; Update applies it, so it runs only while the object is active.
    /// </summary>
    public void ChangeHeight(float from, float to, float duration) {
        time = 0;
        changingHegiht = true;
        startHeight = from;
        endHeight = to;
        this.duration = duration;
    }

    public void SetTextDisplay(string text) {
        textDisplayContainer.SetActive(true);
        this.text.text = text;
    }

    public void HideNameDisplay() {
        textDisplayContainer.SetActive(false);
    }

    void Update() {
        if(!changingHegiht) {
            SetHeight(height);
            return;
        }

        time += Time.deltaTime;
        // On the last frame a can pass 1; Mathf.Lerp clamps the eased factor to the 0 to 1 range.
        float a = time / duration;
        a = MathEx.Hermite(a);
        SetHeight(Mathf.Lerp(startHeight, endHeight, a));
        if(time >= duration) {
            changingHegiht = false;
        }
    }
}
