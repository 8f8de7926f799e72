/*
 * Holds the handle and stone renderers that the look assembler restyles.
 */
using UnityEngine;

public class CurlingStoneLookModel : MonoBehaviour {

    public Renderer handleRenderer;
    public Renderer stoneRenderer;
}
