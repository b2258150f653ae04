// Stand-in for 2D Toolkit's tk2dSpriteDefinition (2D Toolkit can't be had here): a sprite of the blank collection is its name only.
public class tk2dSpriteDefinition {
	public string name;
}
