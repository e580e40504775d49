// Stands in for the UI toolkit's nine-slice sprite (SlicedSprite): an atlas sprite whose borders keep their size.
public class SlicedSprite : PackableSprite
{
}
