using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores the furthest checkpoint reached; respawn uses that checkpoint's x and y.
/// </summary>
public class CheckPointManager : MonoBehaviour
{
	public List<Checkpoint> m_checkPoints;

	private int m_progressionIndex = 0;

	public Contols m_playerController;

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < m_checkPoints.Count; i++)
		{
			// List order sets each checkpoint's index, so progress follows list order, not touch
			// order.
			m_checkPoints[i].m_thisManager = this;
			m_checkPoints[i].m_thisIndex = i;
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void CheckPointActivatedTrigger(int index)
	{
		// Set progression
		if (index > m_progressionIndex)
		{
			m_progressionIndex = index;
		}
	}

	public Vector3 GetPositionOfLastCheckpoint()
	{
		// Before any activation this returns checkpoint 0, so the list must not be empty.
		Vector3 pos = m_checkPoints[m_progressionIndex].transform.position;
		// Z should not be save from checkpoints - We want to move back in line
		pos.z = m_playerController.transform.position.z;

		return pos;
	}
}
