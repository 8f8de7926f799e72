/// <summary>
/// Serializable pair of floats bounding a range, from min to max.
/// </summary>
[System.Serializable]
public struct FloatRange {
	public float min;
	public float max;
}
