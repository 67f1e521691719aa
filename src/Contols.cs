/*
 * Swings two pins around each other: exactly one pin is pinned at a time, and the free pin orbits
 * it at the distance measured in Start. A tap, Space or a left click swaps which pin is pinned.
 * While alive, each frame swings the free pin, aims the camera at the pinned pin, pulls the camera
 * back by the combined light, fades the mist with pin1's light and checks for death. On death,
 * both pins are killed and a 2.5 second countdown runs. When it ends, the pinned pin moves to the
 * last checkpoint, crystals reappear and the pins respawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Contols : MonoBehaviour
{
    //
    // Internal
    //
    bool m_alive = true;
    /// <summary>
    /// Counts down only while dead, and is reset to the same 2.5 on respawn, so the two literals
    /// must match.
    /// </summary>
    float m_deathTime = 2.5f;

    //
    // SET IN EDITOR
    //
    public Pin pin1;
    public Pin pin2;
    public CameraController m_theCameraController;
    public AudioPlayer m_deathSound;
    public AudioPlayer m_pickupSound;
    public CrystalManger m_crystalManger;
    public CheckPointManager m_checkPointManager;
    /// <summary>
    /// Fixed once in Start from where the pins are placed in the editor; if they start 3 units
    /// apart, the swing radius stays 3.
    /// </summary>
    float m_distance;
    public ParticleSystem m_mist;
    Color m_originalMistColour;

    /// <summary>
    /// Pin1 starts pinned and pin2 free, so exactly one is pinned. Both get this controller so a
    /// pin can call TriggerCrystalPickup.
    /// </summary>
    void Start () {

        // Set the inital state of pins
        pin1.SetPinState (true);
        pin1.m_theController = this;
        pin2.SetPinState (false);
        pin2.m_theController = this;

        // Calc distance
        Vector3 tempDisance = pin1.transform.position - pin2.transform.position;
        m_distance = tempDisance.magnitude;

        // Set up Mist
        m_originalMistColour = m_mist.startColor;
    }

    void Update () {

        // Reload
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape reloads the active scene whether alive or dead.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        if( m_alive )
        {
            if( Input.GetKeyDown(KeyCode.Space) ||
                (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) ||
                Input.GetMouseButtonDown(0) )
            {
                // Taps do nothing until the camera controller reports the game started.
                if( m_theCameraController.m_gameStarted )
                {
                    // !! CHECK FOR DEATH !!
                    if( ShouldKillOnMove() )
                    {
                        // The check runs before the reversal, so it judges the free pin where it
                        // is now. The return skips the rest of this frame, including the follow at
                        // the end.
                        m_deathSound.PlaySound();
                        m_alive = false;
                        pin1.Kill();
                        pin2.Kill();
                        return;
                    }

                    // Reverse pins
                    pin1.ReveresPin();
                    pin2.ReveresPin();
                }
            }

            // The swing runs every alive frame, tapped or not.
            InputMethodSwingUpdate();

            // Update camera
            m_theCameraController.m_target = GetPinnedObject();
            // Brighter pins push the camera further back: with a start offset z of -10 and two
            // lights at 1.2, z becomes -12.4.
            m_theCameraController.m_offset.z = m_theCameraController.m_startOffset.z - GetLightRangeCombined();

            // Mist
            if(m_mist != null) 
            {
                // This is pin1's light as a fraction of its maximum; a light of 0.6 against a max
                // of 1.2 halves the mist alpha set in the editor.
                float tempAlpha = pin1.m_currentLightLevel / pin1.m_maxBaseLightLevel;
                Color tempColour = m_mist.startColor;
                tempColour.a = m_originalMistColour.a * tempAlpha; // Done this way to perserve whatever you set initailcolur to

                m_mist.startColor = tempColour;
            }

            // !! CHECK FOR DEATH !!
            if( ShouldKillOnUnpdate() )
            {
                m_deathSound.PlaySound();
                m_alive = false;
                pin1.Kill();
                pin2.Kill();
            }
        }
        else
        {
            m_deathTime -= Time.deltaTime;
            if(m_deathTime <= 0.0f)
            {
                // Respawn
                Vector3 tempPos = m_checkPointManager.GetPositionOfLastCheckpoint();
                // Only x and y come from the checkpoint. The free pin is pulled back to m_distance
                // by the swing on the next alive frame.
                tempPos.z = GetPinnedObject().transform.position.z;
                GetPinnedObject().transform.position = tempPos;
                m_crystalManger.ResetAll();

                m_alive = true;
                m_deathTime = 2.5f;
                pin1.Respawn();
                pin2.Respawn();
            }
        }

        if(!m_theCameraController.m_gameStarted)
        {
            // Until the game starts, lights are held full so they never drain.
            pin1.m_currentLightLevel = pin1.m_maxBaseLightLevel;
            pin2.m_currentLightLevel = pin2.m_maxBaseLightLevel;
        }

        this.transform.position = GetPinnedObject().transform.position;
    }

    /// <summary>
    /// Pin1 wins if both report pinned. Logs and returns null if neither is pinned.
    /// </summary>
    public GameObject GetPinnedObject()
    {
        if(pin1.GetPinState()) { return pin1.gameObject; }
        else if(pin2.GetPinState()) { return pin2.gameObject; }
        else { Debug.Log("Somehow you already broke the game, good one dickhead."); }

        return null;
    }

    /// <summary>
    /// Mirror of GetPinnedObject: pin1 wins if both are free.
    /// </summary>
    public GameObject GetFreeObject()
    {
        if(!pin1.GetPinState()) { return pin1.gameObject; }
        else if(!pin2.GetPinState()) { return pin2.gameObject; }
        else { Debug.Log("Somehow you already broke the game, good one dickhead."); }

        return null;
    }

    //
    // Input method switch managment
    //

    public float m_radius = 1.0f;
    /// <summary>
    /// Divides swing speed while the free pin is over a platform. At swing speed 2 and 0.016 s per
    /// frame that is 0.032 degrees, halved to 0.016.
    /// </summary>
    public float m_aimAssist = 2.0f;
    public float m_swingSpeed = 2.0f;
    /// <summary>
    /// The direction is renormalised to m_distance before each rotation, so drift from moving
    /// platforms cannot change the radius.
    /// </summary>
    void InputMethodSwingUpdate()
    {
        if(pin1.GetPinState())
        {
            float tempSpeed = m_swingSpeed * Time.deltaTime;
            if(pin2.IsAbovePillar()) { tempSpeed /= m_aimAssist; }

            Vector3 tempDir = pin2.transform.position - pin1.transform.position;
            pin2.transform.position = pin1.transform.position + tempDir.normalized * m_distance;
            // Pin2 turns about +Z and pin1 about -Z, so the swing direction flips with each swap.
            pin2.transform.RotateAround(pin1.transform.position, Vector3.forward, tempSpeed);
            
        }
        else if(pin2.GetPinState())
        {
            float tempSpeed = m_swingSpeed * Time.deltaTime;
            if(pin1.IsAbovePillar()) { tempSpeed /= m_aimAssist; }

            Vector3 tempDir = pin1.transform.position - pin2.transform.position;
            pin1.transform.position = pin2.transform.position + tempDir.normalized * m_distance;
            pin1.transform.RotateAround(pin2.transform.position, Vector3.forward, -tempSpeed);
        }
        else { Debug.Log("Somehow you already broke the game, good one dickhead."); }
    }

    //
    // Death managment
    //

    //          Level:
    //Cases:    Death     Safe
    // No pin:  Free       No input
    // Pin:     No input   Pinned

    bool ShouldKillOnMove()
    {
        // This is on OnMove
        // If you have a free objct NOT above pillar you progressed to far

        // Pin1 unpinned, not above pillar
        if(!pin1.GetPinState())
        {
            // A tap while the free pin is not over a platform would pin it over nothing, so it
            // dies instead.
            if(!pin1.IsAbovePillar()) { Debug.Log("OnMove: pin1:  unpinned and not above pillar "); return true; }
            return false;
        }

        // Pin2 unpinned, not above pillar
        if(!pin2.GetPinState())
        {
            if(!pin2.IsAbovePillar()) { Debug.Log("OnMove: pin2:  unpinned and not above pillar "); return true; }
            return false;
        }

        // This line is reached only if both pins report pinned.
        return false;
    }

    bool ShouldKillOnUnpdate()
    {
        // This is on OnUpdate
        // If you have a pined object not above pillar you progressed to far, or some shit went wrong

        if(!m_theCameraController.m_gameStarted)
        {
            // Nothing can kill before the game starts.
            return false;
        }

        // Pin1 pinned and not above pillar
        if(pin1.GetPinState() && !pin1.IsAbovePillar()) { Debug.Log("OnUpdate: pin1:  pinned and not above pillar "); return true;}

        // Pin2 pinned and not above pillar
        if(pin2.GetPinState() && !pin2.IsAbovePillar()) { Debug.Log("OnUpdate: pin2:  pinned and not above pillar "); return true;}

        // Out of light
        if(pin1.m_currentLightLevel <= 0.0f || pin2.m_currentLightLevel <= 0.0f) { Debug.Log("OnUpdate: out of light"); return true; }

        return false;
    }

    public float GetLightRangeCombined()
    {
        // With default levels of 1.0 each this gives 2.0.
        float tempLight = pin1.m_currentLightLevel + pin2.m_currentLightLevel;
        return tempLight;
    }

    /// <summary>
    /// Pin calls this when its forward ray hits a Pickup. It refills both pins, not only the one
    /// that hit it.
    /// </summary>
    public void TriggerCrystalPickup()
    {
        // Set light values to max
        pin1.m_currentLightLevel = pin1.m_maxBaseLightLevel;
        pin2.m_currentLightLevel = pin2.m_maxBaseLightLevel;

        m_pickupSound.PlaySound();
    }
}
