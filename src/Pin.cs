using UnityEngine;

// !! Functions !!
// SetPinState(),   change pin state (always works) 
// ReveresPin()     reverse pin state
// PulseLight()     pulse the light on the pin
// IsAbovePillar()  returns whether it is above a platform
// GetPinState()    get the pinned state

public class Pin : MonoBehaviour
{
    //
    // Lighting
    //
    private const float m_pulseLightTime = 1.0f;
    /// <summary>
    /// Spawned each time this pin becomes pinned.
    /// </summary>
    public GameObject m_pulseObjectPrefab; // Pulse round when hit

    public Light m_thisLight;           // The light component
    public AudioPlayer m_hoverSound;    // Sound as you hover over things
    public AudioPlayer m_charcterSound; // Sound on pinning
    public ParticleSystem m_sparkleEmitter;

    public float m_pulseLightLevelMult = 3.0f;  // Light mult on pulse
    public float m_maxBaseLightLevel = 1.2f;    // Base light level
    public float m_currentLightLevel = 1.0f;    // Current light level
    public float m_LightLevelDegrade = 0.2f;    // Light level loss
    public float m_minBaseLightLevel = 0.0f;    // Minimum light level

    public Contols m_theController;             // Set by controller, allows for inter pin updates

    public float m_pulseLightTimeCurrent;       // Used for timeing processes
    /// <summary>
    /// Replaced in Start with the light's scene range; light levels then scale this base range.
    /// </summary>
    private float m_originalLightLevel = 5.0f;  // Base light range

    //
    // HOVER PARAMS
    //
    public float m_hoverVolume = 0.4f;      // Current volume
    /// <summary>
    /// Also the clamp ceiling; the floor of 0.1 keeps the hover sound faintly audible at all times.
    /// </summary>
    private float m_hoverVolumeMax = 0.4f;  // Max volume
    public float m_hoverVolumeFadeSpeed = 1.0f; // Speed it drops off and on

    // Pinned State
    bool m_isPinned;
    bool m_isAbovePillar;

    // Death animation variables
    SpriteRenderer m_spriteRenderer;
    bool m_alive = true;
    Color m_startColour;

    // Attach to object
    GameObject m_attachedTo;
    Vector3 m_attachedOffset = Vector3.zero;

    void Start () {
        // Read before Update changes the range, otherwise the base would be a range already scaled
        // by light level.
        m_originalLightLevel = m_thisLight.range;
        m_hoverSound.PlaySound();
        // Playing then stopping at once leaves the character sound ready without it being heard at
        // start.
        m_charcterSound.PlaySound();
        m_charcterSound.StopSound();

        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_startColour = m_spriteRenderer.color;
    }

    void Update () {

        if(m_alive)
        {
            // Update light timer
            m_pulseLightTimeCurrent -= Time.deltaTime;
            // Clamped so the pulse term never goes negative after the timer runs out.
            m_pulseLightTimeCurrent = Mathf.Clamp(m_pulseLightTimeCurrent, 0.0f, m_pulseLightTime);

            // Normalize time, and apply multiplier
            float tempLightCoatMult = m_pulseLightTimeCurrent / m_pulseLightTime * m_pulseLightLevelMult;

            // Apply main light level degradation
            m_currentLightLevel -= m_LightLevelDegrade * Time.deltaTime;
            m_currentLightLevel = Mathf.Clamp(m_currentLightLevel, m_minBaseLightLevel, m_maxBaseLightLevel);

            // Apply Values
            m_thisLight.intensity = m_currentLightLevel + tempLightCoatMult / 2.0f;
            // A fresh pulse at full light gives (1.2 + 3) × base range, a 3.5× boost over the
            // resting 1.2×.
            m_thisLight.range = (m_currentLightLevel + tempLightCoatMult) * m_originalLightLevel;
        }
        else
        {
            // Dead Fading out
            Color tempColour = m_spriteRenderer.color;
            // Fades fully over about a second; alpha may go negative until Respawn restores the
            // start colour.
            tempColour.a -= Time.deltaTime;
            m_spriteRenderer.color = tempColour;
        }

        //
        // Send forward ray detection, every frame
        //
        RaycastHit tempHit;                                 // Create an out track
        // Rays forward along z, within 1 unit, to find what lies under the pin.
        Ray tempRay = new Ray(this.transform.position, Vector3.forward);            // Create a ray

        // Check if it hits
        if(Physics.Raycast(tempRay, out tempHit, 1.0f))
        {
            // Debug
            Debug.DrawLine(this.transform.position, this.transform.position + Vector3.forward);

            if(tempHit.collider.gameObject.tag == "Platform" || tempHit.collider.gameObject.tag == "MovingPlatform") // Check failse its over platform
            {
                if(!m_isPinned)
                {
                    m_hoverVolume += m_hoverVolumeFadeSpeed * Time.deltaTime;
                }

                m_isAbovePillar = true;
            }
            else if(tempHit.collider.gameObject.tag == "Pickup") // Check if its over a pickup
            {
                Crystal thePickup = tempHit.collider.GetComponent<Crystal>();
                // Any object tagged Pickup must carry a Crystal component or this throws.
                thePickup.Pickup();
                PulseLight();
                m_theController.TriggerCrystalPickup();
            }
            else
            {
                m_isAbovePillar = false;
            }

            Checkpoint tempCP = tempHit.transform.GetComponent<Checkpoint>();
            // Only a pinned pin activates a checkpoint; swinging over one does nothing.
            if(m_isPinned && tempCP != null)
            {
                tempCP.Activate();
            }
        }
        else
        {
            m_isAbovePillar = false;
        }
        
        //
        // Update attached objects
        //
        if(m_attachedTo != null)
        {
            // Runs after the raycast, so the moving platform carries the pin from the next frame
            // on.
            this.transform.position = m_attachedTo.transform.position + m_attachedOffset;
        }

        //
        // HOVER SOUND
        //
        if(!m_isAbovePillar || m_isPinned) 
        {
            m_hoverVolume -= m_hoverVolumeFadeSpeed * Time.deltaTime;
        }

        m_hoverVolume = Mathf.Clamp(m_hoverVolume, 0.1f, m_hoverVolumeMax);
        if(m_hoverSound.m_source) {m_hoverSound.m_source.SetVolume(m_hoverVolume);}
    }

    //
    // GETS AND SETS
    //

    // Get the pin state
    public bool GetPinState() {return m_isPinned;}

    // Get the above state
    public bool IsAbovePillar() {return m_isAbovePillar;}

    // Set the pin state
    public void SetPinState(bool state) 
    { 
        m_isPinned = state;
        PulseLight();
        RecalculateObjectStatus();
    }

    // Reverse the pin state
    public void ReveresPin()
    { 
        m_isPinned = !m_isPinned; 
        PulseLight();
        RecalculateObjectStatus();
    }

    /// <summary>
    /// Syncs animation, sound, particles and moving-platform attachment to the current pinned
    /// state.
    /// </summary>
    void RecalculateObjectStatus()
    {
        // Update Animator
        if(m_isPinned)
        {
            // Puse Round
            GameObject tempObject = GameObject.Instantiate(m_pulseObjectPrefab);
            tempObject.transform.position = this.transform.position;

            // Animation
            GetComponent<Animator>().SetBool("F_TransToStroke", false);
            GetComponent<Animator>().SetBool("F_TransToFull", true);
            m_charcterSound.StopSound();
            m_charcterSound.PlaySound();
            m_sparkleEmitter.Stop();

            m_attachedTo = null;
            RaycastHit tempHit;                                 // Create an out track
            Ray tempRay = new Ray(this.transform.position, Vector3.forward);            // Create a ray

            // Check if it hit's magic
            if(Physics.Raycast(tempRay, out tempHit, 1.0f))
            {
                if(tempHit.collider.gameObject.tag == "MovingPlatform")
                {
                    // The offset is stored once on pinning, so the pin keeps its place on the
                    // mover as it travels.
                    m_attachedOffset = this.transform.position - tempHit.collider.transform.position;
                    m_attachedTo = tempHit.collider.gameObject;
                    Debug.Log("attached to mover");
                }
            }
        }
        else
        {
            GetComponent<Animator>().SetBool("F_TransToStroke", true);
            GetComponent<Animator>().SetBool("F_TransToFull", false);
            m_charcterSound.StopSound();
            m_sparkleEmitter.Play();

            m_attachedTo = null;
        }
    }

    // Starts the pulse light timer
    public void PulseLight() {m_pulseLightTimeCurrent = m_pulseLightTime;}

    // Killls this pin
    public void Kill() {m_alive = false;}

    // Resets this pin
    public void Respawn()
    {
        // Clears any mover attachment so the respawned anchor is not pulled back to its old
        // platform.
        m_attachedTo = null;

        m_alive = true;
        m_spriteRenderer.color = m_startColour;
        m_currentLightLevel = m_maxBaseLightLevel;
    }
}
