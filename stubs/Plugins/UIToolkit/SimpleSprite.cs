// Stands in for the UI toolkit's single-texture sprite (SimpleSprite).
public class SimpleSprite : SpriteRoot
{
}
