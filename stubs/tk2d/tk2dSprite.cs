// Stand-in for 2D Toolkit's tk2dSprite (2D Toolkit can't be had here): the plain sprite; all its state is in tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite {
}
