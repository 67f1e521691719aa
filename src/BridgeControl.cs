/*
 * Fires the bridgeEngage trigger on this object's Animator when a collider tagged Player enters
 * its trigger volume.
 */
using UnityEngine;

public class BridgeControl : MonoBehaviour
{
    private Animator animator;
    private bool bridgeEngage;

    void Start()
    {
        // Cached once here, so OnTriggerEnter relies on an Animator on this same GameObject.
        animator = GetComponent<Animator>();
    }

    void OnTriggerEnter(Collider bridgeCol)
    {
        if (bridgeCol.gameObject.tag == "Player")
        {
            Debug.Log("Bridge Triggered");
            animator.SetTrigger("bridgeEngage");
        }
    }
}
