using UnityEngine;

/// <summary>
/// Editor-only keys: P plays the AudioPlayer on this object, Q and W switch to the Game and
/// MainMenu snapshots over 1 s.
/// </summary>
public class TestAudioFruit : MonoBehaviour
{

	private AudioPlayer player;
	private AudioSourceObject soundObj;

	// Use this for initialization
	void Awake()
	{
		player = gameObject.GetComponent<AudioPlayer>();
	}

	// Update is called once per frame
	void Update()
	{
		if (Application.isEditor && Input.GetKeyDown(KeyCode.P))
		{
			player.PlaySound();
		}

		if (Application.isEditor && Input.GetKeyDown(KeyCode.Q))// One SNAPSHOT : Pause and Game
		{
			AudioManager.Instance.TransitioinToSnapshot("Game", 1);
		}

		if (Application.isEditor && Input.GetKeyDown(KeyCode.W))// One SNAPSHOT : Menu AND Game
		{
			AudioManager.Instance.TransitioinToSnapshot("MainMenu", 1);
		}
	}
}
