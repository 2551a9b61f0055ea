/*
 * Drives the player model's Animator through static calls. Static flags mirror the Animator bools
 * Walk, Run, Relax, Victory and Clapping. Each setter turns on its state after turning off the
 * states that conflict with it. Update counts continuous idle time and switches to relax after 30
 * seconds. It also ends a celebration or a clap after a fixed time and sets
 * SpawnController.playerState to "idle". Nothing happens until SetPlayerModel has supplied the
 * Animator: before that, the bool setters return false and the others do nothing.
 */
using UnityEngine;


public class MrAnimator : MonoBehaviour
{
    /// <summary>
    /// Holds the first copy that wakes; later copies destroy their game object in Awake.
    /// </summary>
    public static MrAnimator instance;
    public static Animator playerModel;

    /// <summary>
    /// Gate for every setter; it becomes true only in SetPlayerModel.
    /// </summary>
    static bool playerModelSet = false;
    private static bool isAwake = false;
    /// <summary>
    /// playerMoving is set true by walk or run and false by idle or relax; turning walk or run off
    /// alone leaves it true, so the idle timer does not start.
    /// </summary>
    static bool playerMoving, playerRelax, playerWalk, playerRun, playerCelebrate, playerClap;

    /// <summary>
    /// All three are in seconds and are compared against differences of Time.time.
    /// </summary>
    static double relaxTime = 30f, celebrateTime = 1.33, clapTime = 2f;
    /// <summary>
    /// A start value of 0 means the timer is not running.
    /// </summary>
    static double playerIdleTime = 0f, playerIdleStart = 0f, playerCelebrateStart = 0f, playerClapStart = 0f;

    private static bool deepDebug = false;



    void Awake()
    {
        //if instance does not exist
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        //Makes sure we don't destroy this gameobject when we change scene
        DontDestroyOnLoad(gameObject);

        // Set on every Awake, including on a copy that is being destroyed.
        isAwake = true;
    }




    void Update()
    {

        //check for idle/relax
        if (!playerMoving && !playerCelebrate && !playerClap)
        {
            // Trace: the first idle frame at 12.0 s sets the start to 12.0; a frame at 42.0 s
            // gives an idle time of 30.0, which reaches relaxTime.
            if (playerIdleStart == 0f)
            {
                playerIdleStart = Time.time;
                playerIdleTime = 0f;
            }
            else
            {
                playerIdleTime = Time.time - playerIdleStart;
            }

        }
        else
        {
            //reset 
            if (playerIdleStart != 0f)
            {
                // Any movement, celebration or clap resets the count, so relax needs 30
                // uninterrupted idle seconds.
                playerIdleStart = 0f;
                playerIdleTime = 0f;
            }

        }
        
        // The !playerRelax test stops PlayerRelax from being called every frame once the player is
        // relaxed; idle time keeps growing meanwhile because relax leaves playerMoving false.
        if (playerIdleTime >= relaxTime && !playerRelax && !playerCelebrate && !playerClap)
        {
            PlayerRelax(true);
        }


        //check for victory - must be the order UNDER idle so it sets the setting and then ALSO sets back after timer is up
        if (playerCelebrate && (Time.time - playerCelebrateStart) >= celebrateTime)
        {
            // Trace: a celebration started at 10.0 s ends on the first frame at or after 11.33 s.
            PlayerCelebrate(false);
            SpawnController.playerState = "idle";
        }

        //check for clap - must be the order UNDER idle so it sets the setting and then ALSO sets back after timer is up
        if (playerClap && (Time.time - playerClapStart) >= clapTime)
        {
            PlayerClap(false);
            SpawnController.playerState = "idle";
        }


    }





    /// <summary>
    /// Turns off walk, relax and run but leaves the celebration and the clap untouched.
    /// </summary>
    static void ClearAllState()
    {
        PlayerWalk(false);
        PlayerRelax(false);
        PlayerRun(false);
    }


    

    /// <summary>
    /// Idle has no Animator bool of its own; it means clearing run, walk and relax and marking the
    /// player as not moving. It returns false when no model is set, during a celebration, or when
    /// setIdle is false. A clap does not block it.
    /// </summary>
    public static bool PlayerIdle(bool setIdle)
    {
        if (playerModelSet && !playerCelebrate)
        {
            if (setIdle)
            {
                if (playerRun)
                {
                    PlayerRun(false);
                }
                if (playerWalk)
                {
                    PlayerWalk(false);
                }
                if (playerRelax)
                {
                    PlayerRelax(false);
                }

                playerMoving = false;

                if (deepDebug) Debug.Log("[Animator] Idle set to TRUE");
                return true;
            }
        }

        return false;
    }







    /// <summary>
    /// Returns true when it changed state. Starting a walk is refused during a celebration, but
    /// stopping one is allowed whenever a model is set.
    /// </summary>
    public static bool PlayerWalk(bool setWalk)
    {
        if (playerModelSet)
        {
            if (!playerCelebrate && setWalk)
            {

                // Clearing run and relax first leaves only one of these bools set in the Animator;
                // PlayerRun(false) never calls back into PlayerWalk, so there is no recursion
                // loop.
                if (playerRun)
                {
                    PlayerRun(false);
                }
                if (playerRelax)
                {
                    PlayerRelax(false);
                }

                playerModel.SetBool("Walk", true);
                
                playerMoving = true;
                playerWalk = true;
                if (deepDebug) Debug.Log("[Animator] Walk set to TRUE");
                return true;

            }
            else if (!setWalk)
            {
                playerModel.SetBool("Walk", false);
                
                playerWalk = false;
                if (deepDebug) Debug.Log("[Animator] Walk set to FALSE");
                return true;
            }
        }

        return false;
    }





    /// <summary>
    /// Mirrors PlayerWalk with the Run bool, clearing walk and relax before it starts.
    /// </summary>
    public static bool PlayerRun(bool setRun)
    {
        if (playerModelSet)
        {
            if (!playerCelebrate && setRun)
            {

                if (playerWalk)
                {
                    PlayerWalk(false);
                }
                if (playerRelax)
                {
                    PlayerRelax(false);
                }
                
                playerModel.SetBool("Run", true);
                playerMoving = true;
                playerRun = true;
                if (deepDebug) Debug.Log("[Animator] Run set to TRUE");
                return true;

            }
            else if (!setRun)
            {
                playerModel.SetBool("Run", false);
                playerRun = false;
                if (deepDebug) Debug.Log("[Animator] Run set to FALSE");
                return true;
            }
        }
        return false;
    }



    /// <summary>
    /// Relax clears playerMoving, so Update's idle count continues while the player is relaxed.
    /// </summary>
    public static bool PlayerRelax(bool setRelax)
    {
        if (playerModelSet)
        {
            if (!playerCelebrate && setRelax)
            {
                if (playerRun)
                {
                    PlayerRun(false);
                }
                if (playerWalk)
                {
                    PlayerWalk(false);
                }

                playerModel.SetBool("Relax", true);

                playerMoving = false;
                playerRelax = true;
                if (deepDebug) Debug.Log("[Animator] Relax set to TRUE");
                return true;
            }
            else if (!setRelax)
            {
                playerModel.SetBool("Relax", false);
                playerRelax = false;
                if (deepDebug) Debug.Log("[Animator] Relax set to FALSE");
                return true;
            }
        }

        return false;
    }



    public static void PlayerWave(int waveTime)
    {
        if (playerModelSet)
        {
        }
    }



    /// <summary>
    /// Ends through Update after celebrateTime. While it is active, walk, run, relax and idle
    /// refuse to start. Calling it again restarts the timer. It does not clear a running clap.
    /// </summary>
    public static void PlayerCelebrate(bool setVictory)
    {
        if (playerModelSet)
        {

            if (setVictory)
            {
                if (playerRelax)
                {
                    PlayerRelax(false);
                }
                if (playerRun)
                {
                    PlayerRun(false);
                }
                if (playerWalk)
                {
                    PlayerWalk(false);
                }

                playerModel.SetBool("Victory", true);

                playerCelebrate = true;

                playerCelebrateStart = Time.time;

                if (deepDebug) Debug.Log("[Animator] Victory set to TRUE");
            }
            else
            {
                playerModel.SetBool("Victory", false);
                playerCelebrate = false;
                playerCelebrateStart = 0f;
                if (deepDebug) Debug.Log("[Animator] Victory set to FALSE");
            }
        }
    }



    /// <summary>
    /// Unlike a celebration, a clap does not block the other setters; starting a walk during a clap
    /// sets playerMoving, but the clap stays on until its 2-second timer ends.
    /// </summary>
    public static void PlayerClap(bool setClap)
    {
        if (playerModelSet)
        {

            if (setClap)
            {
                if (playerRelax)
                {
                    PlayerRelax(false);
                }
                if (playerRun)
                {
                    PlayerRun(false);
                }
                if (playerWalk)
                {
                    PlayerWalk(false);
                }

                playerModel.SetBool("Clapping", true);

                playerClap = true;

                playerClapStart = Time.time;

                if (deepDebug) Debug.Log("[Animator] Clapping set to TRUE");
            }
            else
            {
                playerModel.SetBool("Clapping", false);
                playerClap = false;
                playerClapStart = 0f;
                if (deepDebug) Debug.Log("[Animator] Clapping set to FALSE");
            }
        }
    }



    public static void SetPlayerModel(GameObject playerModelToSet)
    {
        // The object is expected to carry an Animator; the set flag below is raised regardless of
        // what GetComponent returns.
        playerModel = playerModelToSet.GetComponent<Animator>();
        playerModelSet = true;

        // Tells AvatarManager that an Animator is now available.
        AvatarManager.UpdateAnimatorSet(true);
    }


    public static bool GetIsRunning()
    {
        // Reports the cached flag, not the Animator's own Run parameter.
        return playerRun;
    }



    public static bool GetIsAwake()
    {
        return isAwake;
    }

}
