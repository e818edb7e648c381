// The enums that GameController reads.
public partial class GameController {
	// Scene indexes of the games.
	public enum GameMode
	{
		SolitaryMode = 1,
		FindGame = 2
	}

	// The offline game's scene: there is no account (no AllData) in it.
	public enum SceneManager
	{
		Lobby = 3
	}

	// The ball that doubles every basket (ball texture 5).
	public enum InstantPowers
	{
		ScoreMultiplier = 5
	}

	// Single-player modes beside the score mode (0): aims 3 and 5.
	public enum GameModes
	{
		FireShots = 1,
		PerfectShots = 2
	}

	// BallScript.setBallStatus: a ball with no power-up.
	public enum BallStatus
	{
		/// <summary>
		/// -1 stays apart from the power-up indexes 0 to 2 that calculateBallStatus returns.
		/// </summary>
		Normal = -1
	}
}
