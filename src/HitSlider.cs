/*
 * Moves a child slider across this sprite's width, from the left edge at fraction 0 to the right
 * edge at 1.
 */
using UnityEngine;
using GGUtil;

public class HitSlider : MonoBehaviour
{
    public GameObject slider;


    float width;

    void OnEnable()
    {
        var spr = GetComponent<UISprite>();
        width = spr.width;
        slider.transform.localPosition = new Vector3(-width / 2f, 0f, 0f);
    }

    public void UpdateSlider(float fractionalExtension)
    {
        // Width 200, fraction 0.25: x = -100 + 50 = -50.
        slider.transform.localPosition = new Vector3(-width / 2f + width*fractionalExtension, 0f, 0f);
    }
}
