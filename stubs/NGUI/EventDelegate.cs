// Stand-in for NGUI (UI library): EventDelegate, a method of a scene object with its argument, as a button's click list holds it.
using UnityEngine;

public class EventDelegate {
	public MonoBehaviour target;
	public string methodName;
	public object argument;

	public EventDelegate(MonoBehaviour target, string methodName, object argument = null) {
		this.target = target;
		this.methodName = methodName;
		this.argument = argument;
	}

	public void Execute() {
		target.SendMessage(methodName, argument);
	}
}
