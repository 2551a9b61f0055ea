/*
 * Simulates one physical die for combat rolls and reports its face to CombatManager. RollTheDie
 * resets and randomly spins the die, drops it from above its table position with random force and
 * torque, and starts a one-second delay before FixedUpdate begins judging motion. FixedUpdate
 * marks the roll complete once the die is below table height and nearly still, then freezes it.
 * Update reads the face by raycasting upward to a DieValue collider and reports it, or reports -1
 * if nothing is hit or the roll runs past the timeout.
 */
using UnityEngine;
using System.Collections;

public class SillyDice : MonoBehaviour {

    private bool deepDebug;

    /// <summary>
    /// Layer mask for the raycast that reads the face. It defaults to ~0, so every layer is hit
    /// unless the mask is narrowed.
    /// </summary>
    public LayerMask dieValueColliderLayer = ~0;
    public float torqueAmount;
    public float forceAmount;
    public ForceMode forceMode;
    public int diceIndex;
    public int value = -1; // value the dice is *currently* showing
    public bool rolling;
    public bool onTable;
    public bool rollStart;
    /// <summary>
    /// rollComplete and valueRecorded start true, so a die that has not rolled is idle and Update
    /// neither reads nor times out.
    /// </summary>
    public bool rollComplete = true;
    public bool valueRecorded = true;

    private float rollStartTime;
    /// <summary>
    /// Number of seconds after the throw at which a roll with no recorded value reports -1.
    /// </summary>
    private float rollTimeout = 15;
    private Vector3 startingPosition;
    private Vector3 startingRotation;
    /// <summary>
    /// Start positions for indices 0, 1 and 2. Each sits at y -91.2, just below the -91 level that
    /// FixedUpdate treats as on the table.
    /// </summary>
    private Vector3 index0Start = new Vector3(0, -91.2f, -35);
    private Vector3 index1Start = new Vector3(-7.4f, -91.2f, -38.5f);
    private Vector3 index2Start = new Vector3(9.9f, -91.2f, -34.1f);
    private Vector3 rotationStart = new Vector3(0, 180, 0);

    private AudioSource audioSource;
    public AudioClip dice1;
    public AudioClip dice2;
    public AudioClip dice3;

    // Use this for initialization
    void Start () {

        // set starting position to be off screen
        startingPosition = index0Start;
        startingRotation = rotationStart;

        // audio init
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = GameBoss.sfxVolume;

    }

    void OnCollisionEnter() {
        if (GameBoss.sfxOn == true) {
            // Sounds play only during a roll still awaiting its value, so collisions while idle
            // are silent. The integer Random.Range excludes 4, giving 1 to 3.
            if (valueRecorded == false) {
                int diceSfx = Random.Range(1, 4);
                if (diceSfx == 1) {
                    audioSource.clip = dice1;
                }
                else if (diceSfx == 2) {
                    audioSource.clip = dice2;
                }
                else {
                    audioSource.clip = dice3;
                }
                audioSource.Play();
            }
        }
    }

    // Debug variables
    public float currentSpeed;
    public float currentAngularSpeed;
    public float currentY;
    public int readTryCount;

    // Update is called once per frame
    void Update () {
        // Update debug variables
        currentSpeed = GetComponent<Rigidbody>().velocity.magnitude;
        // Speeds are sampled here every frame, and FixedUpdate reads these values for its
        // stillness check.
        currentAngularSpeed = GetComponent<Rigidbody>().angularVelocity.magnitude;
        currentY = transform.position.y;
        // Click to roll; a roll under way (its value not yet recorded) is not started again
        if (Input.GetMouseButtonDown(0) && rollStart == false && valueRecorded == true) {
            RollTheDie();
        }
        // This read runs once per roll, because valueRecorded is set true right after it whether
        // or not the raycast hit.
        if(rollComplete == true && valueRecorded == false) {
            readTryCount++;
            if (deepDebug) { Debug.Log("[Dice] Die read attempt #" + readTryCount); }
            RaycastHit hit;
            hit = new RaycastHit();
            // The ray goes straight up from the die's centre, and the first collider it hits on
            // the mask must carry DieValue to supply the face.
            if (Physics.Raycast (transform.position, Vector3.up, out hit, Mathf.Infinity, dieValueColliderLayer.value)) {
                value = hit.collider.GetComponent<DieValue>().dieValue;
                if (deepDebug) { Debug.Log("[Dice] Die read = " + value); }
            }
            valueRecorded = true;
            CombatManager.instance.RollResult(diceIndex, value);
            // A failed read of -1 clears rollStart so a click can roll again. After a successful
            // read rollStart stays true, so a click alone does not start another roll.
            if (value == -1) {
                rollStart = false;
            }

        }

        // set roll to complete if timeout has elapsed
        if (valueRecorded == false && (Time.time - rollStartTime) > rollTimeout) {
            valueRecorded = true;
            CombatManager.instance.RollResult(diceIndex, -1);
            rollStart = false;
        }
    }

    void FixedUpdate() {
        // rollStart only turns true one second after the throw, in DiceRoll, so the die is not
        // judged still at the top of its fall.
        if (rollStart == true && rollComplete == false) {
            // Check whether the die has dropped onto the table
            if (transform.position.y < -91f) {
                onTable = true;
            } else {
                onTable = false;
                GetComponent<Rigidbody>().useGravity = true;
            }
            // Now lets say at some point after starting to drop, if the die STOPS moving we have successfully rolled and need to stop
            if (currentSpeed <= 0.05f && currentAngularSpeed <= 0.05f && onTable == true) {
                if (deepDebug) { Debug.Log("[Dice] Think roll is done"); }
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                GetComponent<Rigidbody>().useGravity = false;
                rollComplete = true;
                rolling = false;
            } else {
                rolling = true;
                GetComponent<Rigidbody>().useGravity = true;
            }
        }
        // After completion, any leftover motion is zeroed on every physics step so the die stays
        // on the face that will be read.
        if (rollComplete == true) {
            if (currentSpeed > 0 || currentAngularSpeed > 0) {
                if (deepDebug) { Debug.Log("[Dice] Trying to stop micro movement"); }
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                GetComponent<Rigidbody>().useGravity = false;
            }
        }
    }

    public void ShowDice(bool _state) {
        GetComponent<MeshRenderer>().enabled = _state;
    }

    /// <summary>
    /// Any index other than 1 or 2 keeps the index-0 position. Start also sets that position, so
    /// this must run after Start for indices 1 and 2 to take effect.
    /// </summary>
    public void SetDiceIndex(int _index) {

        diceIndex = _index;

        if (_index == 1) {
            startingPosition = index1Start;
        }
        if (_index == 2) {
            startingPosition = index2Start;
        }

        transform.position = startingPosition;

    }

    public void RollTheDie() {
        if (deepDebug) { Debug.Log("[Dice] Resetting position"); }
        ResetDicePosition();
        // hide roll button
        CombatManager.instance.SetDicePanel(false);
        if (deepDebug) { Debug.Log("[Dice] Randomizing starting rotation"); }
        // The random spin is applied after the reset to the fixed start angle, so each throw
        // begins from a new orientation.
        transform.Rotate(new Vector3(Random.value * 360, Random.value * 360, Random.value * 360));
        if (deepDebug) { Debug.Log("[Dice] Roation set to: " + transform.rotation); }
        // Logging message
        if (deepDebug) { Debug.Log("[Dice] Starting die roll"); }
        rollComplete = false;
        valueRecorded = false;
        value = -1;
        readTryCount = 0;
        // The die is dropped from above the table, over its own starting position.
        transform.position = new Vector3(startingPosition.x, -73, startingPosition.z);
        GetComponent<Rigidbody>().useGravity = true;
        Vector3 forceSphere = Random.onUnitSphere;
        // The z part of the force direction is forced into 0.1 to 1, so every throw has some push
        // along positive z.
        forceSphere.z = Random.Range (0.1f, 1f);
        Vector3 torqueSphere = Random.onUnitSphere;
        // Logging message
        if (deepDebug) { 
        Debug.Log("[Dice] Roll forceSphere = " + forceSphere + ", torqueSphere = " + torqueSphere); }
        GetComponent<Rigidbody>().AddForce(forceSphere * forceAmount, forceMode);
        GetComponent<Rigidbody>().AddTorque(torqueSphere * torqueAmount, forceMode);

        rollStartTime = Time.time;

        StartCoroutine (DiceRoll());

        CombatManager.instance.SetRolling(true);

    }

    private void ResetDicePosition() {
        transform.position = startingPosition;
        transform.eulerAngles = startingRotation;

    }

    IEnumerator DiceRoll() {
        yield return new WaitForSeconds(1);
        rollStart = true;
        if (deepDebug) { Debug.Log("[Dice] Roll Started"); }
    }
}
