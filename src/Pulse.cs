/*
 * Grows its object for m_growthTime seconds, holds it for m_postGrowthTime, then destroys it. Pin
 * spawns one each time it becomes pinned.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
    bool m_active;
    float m_totalTime;
    float m_currentTime;
    public float m_growthSpeed = 3.0f;
    public float m_growthTime = 1.0f;
    public float m_postGrowthTime = 0.2f;

	// Use this for initialization
	void Start ()
    {
        m_active = true;
        m_totalTime = m_growthTime + m_postGrowthTime;	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(m_active) 
        {
            m_currentTime += Time.deltaTime;
            // Scale is multiplied each frame by 1 + dt × speed, so at speed 3 one second compounds
            // to about e cubed, roughly 20 times.
            if(m_currentTime < m_growthTime)
            {
                // Growing
                this.transform.localScale *= (1.0f + Time.deltaTime * m_growthSpeed);
            }
            else if(m_currentTime < m_growthTime + m_postGrowthTime)
            {
                // Post Growing
            }
            else
            {
                // Die rempty
                Destroy(this.gameObject);
            }
        }
	}
}
