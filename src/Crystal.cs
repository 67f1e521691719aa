using UnityEngine;

/// <summary>
/// A collectible that spawns a particle and hides itself when touched; it is deactivated, not
/// destroyed, so it can be restored.
/// </summary>
public class Crystal : MonoBehaviour
{
    public GameObject m_particlePrefab; // Pickup particle

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    public void Pickup()
    {
        // Spawn particle
        GameObject partcile = GameObject.Instantiate(m_particlePrefab);
        partcile.transform.position = this.transform.position;

        // Hide Actual pickup
        this.gameObject.SetActive(false);
    }
}
