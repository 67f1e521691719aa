/*
 * Plays one sound through the AudioManager singleton: Space picks a random clip, Left Control
 * steps through clips in sequence.
 */
using UnityEngine;

public class DemoAudio : MonoBehaviour {
    public AudioSound m_superAwesomeSound;

    void Start () {
		
	}
	
	void Update () {

        // Both keys are ignored while no instance exists.
        if(AudioManager.Instance != null)
        {
            if(Input.GetKeyDown(KeyCode.Space))
            {
                AudioManager.Instance.PlaySound(this.transform, m_superAwesomeSound, AudioPlaybackType.Random);
            }

            if(Input.GetKeyDown(KeyCode.LeftControl))
            {
                AudioManager.Instance.PlaySound(this.transform, m_superAwesomeSound, AudioPlaybackType.Sequence, 0.5f, 0.2f);
            }
        }
	}
}
