/*
 * Global queue of pending actions; IsEmpty reports whether any remain.
 */
using System;
using System.Collections.Generic;

public class GGActionQueue
{
	public static readonly GGActionQueue instance = new GGActionQueue();

	public readonly Queue<Action> actions = new Queue<Action>();

	public bool IsEmpty() {
		return actions.Count == 0;
	}
}
