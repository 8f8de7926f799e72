/*
 * Shows a text label for a set time and then hides it; calling Show again restarts the timer.
 */
using UnityEngine;
using System.Collections;

public class TextBubble : MonoBehaviour {

    public UILabel textLabel;
    bool initialized = false;

    void Init() {
        if(initialized) {
            return;
        }
        gameObject.SetActive(false);

        initialized = true;
    }

    public void Show(string text, float duration) {
        Init();
        textLabel.text = text;
        // Activated before StartCoroutine, because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);

        StopAllCoroutines();
        StartCoroutine(DoShow(duration));
    }

    public void Hide() {
        gameObject.SetActive(false);
        StopAllCoroutines();
    }

    IEnumerator DoShow(float duration) {
        yield return new WaitForSeconds(duration);
        Hide();
    }

    /// <summary>
    /// Moves the bubble to a screen point and keeps its depth.
    /// </summary>
    public void PointToScreen(Vector3 screenPos) {
        Vector3 worldPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
        worldPos.z = transform.position.z;
        transform.position = worldPos;
    }

}
