/*
 * Loads the Game scene, replacing the current one.
 */
using UnityEngine;

public class Play : MonoBehaviour {

	public void PlayClick()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("Game", UnityEngine.SceneManagement.LoadSceneMode.Single);
	}
}
