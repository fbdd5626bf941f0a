/// <summary>
/// A goal that collects items of one descriptor.
/// </summary>
public class CollectionGoal : BaklavaGoal
{
	public PieceDescriptor descriptor;

	public override bool AcceptsPiece(Piece aPiece) {
		return((goalType == GoalType.Piece || goalType == GoalType.Cookie) && descriptor.Equals(aPiece.descriptor));
	}
}
