using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a chasing-light effect over a list of UI sprites.
/// </summary>
public class SpinLights : MonoBehaviour {

    public List<UISprite> lights = new List<UISprite>();

    /// <summary>
    /// Stops the chase and sets every light to white at the given alpha.
    /// </summary>
    public void Hide(float alpha) {
        StopAllCoroutines();
        foreach(UISprite light in lights) {
            light.color = Color.white;
            light.alpha = alpha;
        }
    }

    public void Show(float duration, float minAlpha, float maxAlpha, Color activeColor) {
        StopAllCoroutines();
        StartCoroutine(DoShow(duration, minAlpha, maxAlpha, activeColor));
    }

    /// <summary>
    /// Each pass resets every light to minAlpha, then brightens one light to maxAlpha over duration
    /// and moves on with modulo wrap, e.g. 0, 1, 2, 0 for three lights; lights must hold at least
    /// one entry.
    /// </summary>
    IEnumerator DoShow(float duration, float minAlpha, float maxAlpha, Color activeColor) {
        float time = 0;
        int listIndex = 0;
        while(true) {
            foreach(UISprite light in lights) {
                light.color = activeColor;
                light.alpha = minAlpha;
            }
            
            time = 0;
            lights[listIndex].color = activeColor;
            while(time < duration) {
                lights[listIndex].alpha = Mathf.Lerp(minAlpha, maxAlpha, time / duration);
                time += Time.deltaTime;
                yield return null;
            }

            listIndex = (listIndex + 1) % lights.Count;
        }
    }

}
