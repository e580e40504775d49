// Stands in for the UI toolkit's atlas sprite with frame animations (PackedSprite).
public class PackedSprite : PackableSprite
{
}
