// Stand-in for NGUI (UI library): UIButton, whose click runs the delegates of its onClick list (set in the editor).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick() {
		foreach (EventDelegate d in onClick)
			d.Execute();
	}
}
