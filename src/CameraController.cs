/*
 * Holds the camera at a menu viewpoint through a three-second intro. After that, Space or a
 * finished first touch makes it ease toward the target plus offset and back to its starting
 * rotation. The first time it comes within 0.35 units of that spot, it destroys the start mist
 * object and shows the end text.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
    public GameObject m_target;
    public Vector3 m_offset;
    public Vector3 m_startOffset;
    public Vector3 m_startPosition;
    public Quaternion m_startRot;
    public Transform m_menuViewPoint;
    Animator m_thisAnimator;

    public float m_recenterScale = 0.8f;

    public bool m_started;
    public bool m_gameStarted;
    public GameObject m_mistAtStart;
    private float m_introTime = 3f;
    public GameObject m_endText;

	// Use this for initialization
	void Start ()
    {
        // Only z comes from the camera's scene position, so following keeps its original depth,
        // while x and y come from the inspector offset.
        m_startOffset.z = transform.position.z;
        m_offset.z = transform.position.z;
        m_startRot = transform.rotation;
        m_startPosition = transform.position;

        transform.rotation = m_menuViewPoint.rotation;
        transform.position = m_menuViewPoint.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (m_introTime <= 0)
        {
            if (m_target != null && m_started)
            {
                // The factor of scale times deltaTime closes a fixed fraction of the gap each
                // frame; at 0.8 and 60 fps that is about 1.3 percent, so the approach slows near
                // the goal.
                transform.position = Vector3.Lerp(transform.position, m_target.transform.position + m_offset, m_recenterScale * Time.deltaTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, m_startRot, m_recenterScale * Time.deltaTime);

                if (!m_gameStarted)
                {
                    if ((transform.position - (m_target.transform.position + m_offset)).magnitude < 0.35f)
                    {
                        Destroy(m_mistAtStart);
                        m_endText.SetActive(true);
                        m_gameStarted = true;
                    }
                }

                return;
            }

            if (Input.GetKeyDown(KeyCode.Space) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                m_started = true;
                return;
            }
        }
	    else
        {
            m_introTime -= Time.deltaTime;
        }
    }
}
