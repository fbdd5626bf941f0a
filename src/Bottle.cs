/// <summary>
/// A collectable item with no members of its own; bottle goals and the panel tell it apart by its
/// type alone.
/// </summary>
public class Bottle : GameItem
{
}
