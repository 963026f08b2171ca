// The board rules that Goti and MultiplayerGoti share.
// A goti's position: -1 in the yard, 0..51 the shared track counted from its start square, 52..56 its own column, 57 home.
public static class MultiplayerLudoGame
{
	public const int Yard = -1;
	public const int Home = 57;
	private static readonly int[] StartSquares = { 0, 26, 39, 13 }; // by the Color enums: Yellow, Red, Blue, Green

	public static bool isSecureLocation(int mapIndex)
	{
		return mapIndex >= 0 && (mapIndex % 13 == 0 || mapIndex % 13 == 8);
	}

	// Where a goti goes with the dice, or Yard when it can't go.
	public static int Target(int position, int dice, bool winTrack)
	{
		if (dice < 1)
		{
			return Yard;
		}
		if (position == Yard)
		{
			return dice == 6 ? 0 : Yard;
		}
		if (position > 51 || (winTrack && position <= 50 && position + dice > 50))
		{
			int target = position > 51 ? position + dice : position + dice + 1;
			return target <= Home ? target : Yard;
		}
		return (position + dice) % 52;
	}

	public static int MapIndex(int color, int position)
	{
		return position >= 0 && position < 52 ? (StartSquares[color] + position) % 52 : -1;
	}
}
