/// <summary>
/// A collectable item with no members of its own; tile goals and the panel tell it apart by its
/// type alone.
/// </summary>
public class Tile : GameItem
{
}
