/*
 * Keeps an editor-filled list of crystals and reactivates every one on respawn, restoring those
 * hidden when collected.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrystalManger : MonoBehaviour
{
    public List<Crystal> m_crystals = new List<Crystal>();

    void Start()
    {

    }

    void Update()
    {

    }

    public void ResetAll()
    {
        for(int i = 0; i < m_crystals.Count; i++)
        {
            m_crystals[i].gameObject.SetActive(true);
        }
    }
}
