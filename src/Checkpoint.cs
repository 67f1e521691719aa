using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public int m_thisIndex;
	[HideInInspector]
	public CheckPointManager m_thisManager;

	private bool m_activated;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Fires once per checkpoint; needs the manager's Start to have set m_thisManager first.
	/// </summary>
	public void Activate()
	{
		if (m_activated)
		{
			return;
		}

		Debug.Log("CheckPoint Activated : " + m_thisIndex);
		m_activated = true;
		m_thisManager.CheckPointActivatedTrigger(m_thisIndex);

	}
}
