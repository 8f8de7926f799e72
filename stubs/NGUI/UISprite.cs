// Stand-in for NGUI (UI library): UISprite, a widget showing a named sprite of an atlas.
public class UISprite : UIWidget {
	public string spriteName;
}
