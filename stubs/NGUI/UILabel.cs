// Stand-in for NGUI (UI library): UILabel, a text widget; a new text is printed to the console (the screen here).
using UnityEngine;

public class UILabel : UIWidget {
	string text_ = "";

	public string text {
		get { return text_; }
		set {
			if (value == text_)
				return;
			text_ = value;
			System.Console.WriteLine("[" + name + "] " + value);
		}
	}
}
