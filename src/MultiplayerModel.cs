// One seat at the online table.
public class MultiplayerModel
{
	public int id;
	public MultiplayerController MultiplayerController;
	public string name;
	public bool active;
	public MultiplayerLudoManager.Color color;
	public int score;
	public int WinCount;
	public int winSequence;
	public int status;

	/// <summary>
	/// score, WinCount, winSequence and status stay 0 until set.
	/// </summary>
	public MultiplayerModel(int id, MultiplayerController MultiplayerController, string name, bool active, MultiplayerLudoManager.Color color)
	{
		this.id = id;
		this.MultiplayerController = MultiplayerController;
		this.name = name;
		this.active = active;
		this.color = color;
	}
}
