// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip (2D Toolkit can't be had here): a clip of blank art is a name, a frame rate, a number of frames and a wrap mode.
public class tk2dSpriteAnimationClip {
	public enum WrapMode {
		Loop,
		Once
	}

	public string name;
	public float fps = 30f;
	public int frameCount = 1;
	public WrapMode wrapMode = WrapMode.Loop;
}
