using UnityEngine;

/// <summary>
/// Removes its object once m_time seconds have run out; a zero or negative value removes it on the
/// first frame.
/// </summary>
public class DeathTimer : MonoBehaviour
{
    public float m_time;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        m_time -= Time.deltaTime;
        if(m_time <= 0.0f)
        {
            Destroy(this.gameObject);
        }
    }
}
