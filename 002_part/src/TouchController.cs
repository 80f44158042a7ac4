using UnityEngine.SceneManagement;

// Blocks the player's touches while an effect sequence runs; a block ends with the scene it was set in.
public static class TouchController
{
	static bool isBlocked;
	static Scene blockedInScene;

	public static bool isBlockTouch
	{
		get { return isBlocked && SceneManager.GetActiveScene() == blockedInScene; }
	}

	public static void BlockTouch(bool isBlock)
	{
		isBlocked = isBlock;
		blockedInScene = SceneManager.GetActiveScene();
	}
}
