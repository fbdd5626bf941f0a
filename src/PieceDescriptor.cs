/// <summary>
/// Which kind of item: a colour, "cookie", "tile", "toast", "bottle" or "slice". A struct, so two
/// descriptors of one kind are equal.
/// </summary>
public struct PieceDescriptor
{
	public string kind;

	public PieceDescriptor(string aKind) {
		kind = aKind;
	}
}
