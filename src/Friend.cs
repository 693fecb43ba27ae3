/// <summary>
/// A signed-in player's friend and the level they have reached.
/// </summary>
public class Friend {
	public string Name;
	public int Level;
}
