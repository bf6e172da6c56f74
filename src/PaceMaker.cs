using UnityEngine;
/// <summary>
/// Sets the pace of the game.  A heartbeat (event)
/// gets knocked at the pace of this 
/// </summary>
public class PaceMaker
{
    //declare a delegate screen listener
    public delegate void HeartBeatDelegate();
    public event HeartBeatDelegate HeartBeatKnocked;

    private static PaceMaker instance;             //private instance of the class
    /// <summary>
    /// This is created on first access. PaceMaker is not a MonoBehaviour, so the beat only advances
    /// if some caller invokes Update every frame.
    /// </summary>
    public static PaceMaker Instance               //getter for instance creation
    {
        get
        {
            if (instance == null)
                instance = new PaceMaker();

            return instance;
        }
    }

    private PaceMaker() { }

    //conversion between speed and bpm
    private static float SPEED_TO_BPM = 60.0f;
    private static float BPM_TO_SPEED = 1.0f / SPEED_TO_BPM;




    float speed_velocity;
    float beat_time;        //time left until another beat
    public float BlendTime;


    //private variables
    private float speed = 1.0f;
    private float target_speed = 1.0f;  //is basically sets the rate for ever heartbeat knocked event

    /// <summary>
    /// Update the gamestate on a per-frame basis
    /// 
    /// Called ever Update in the Monobehavior
    /// </summary>
    public void Update()
    {
        // SmoothDamp eases speed toward target_speed over about BlendTime seconds. speed_velocity
        // carries the damping state between frames, so it must persist.
        speed = Mathf.SmoothDamp(speed, target_speed, ref speed_velocity, BlendTime);
        // beat_time climbs from 0 to 1 once per beat. Speed 1 is one beat per second (60 BPM), and
        // speed 2 is two beats per second.
        beat_time += Time.deltaTime * speed;

        if (beat_time > 1)
        {
            // The value is reset to 0 instead of subtracting 1, so any overshoot past 1 is dropped
            // and the next cycle starts from zero.
            beat_time = 0;
            if (HeartBeatKnocked != null)   //if we have delegate then call the method
                HeartBeatKnocked();
        }
    }

    /// <summary>
    /// Get the current point in the beat cycle
    /// </summary>
    /// <returns></returns>
    public float GetBeatTime()
    {
        return beat_time;
    }


    /// <summary>
    /// Set the speed at which beats are knocked
    /// </summary>
    public void SetSpeed(float inSpeed)
    {
        target_speed = inSpeed;
    }

 
    /// <summary>
    /// Get the BPM (beats per minute) the player ship is currently moving at
    /// </summary>
    /// <returns></returns>
    public float GetBPM() { return speed * SPEED_TO_BPM; }
    /// <summary>
    /// Set the BPM the player ship will move at
    /// </summary>
    /// <param name="inBPM"></param>
    public void SetBPM(float inBPM)
    {
        // For example, 120 BPM gives a target speed of 2. The current BlendTime is left as it is.
        target_speed = inBPM * BPM_TO_SPEED;
    }
    /// <summary>
    /// Set both the BPM and the blend speed between BPM levels
    /// </summary>
    /// <param name="inBPM"></param>
    /// <param name="inBlendTime"></param>
    public void SetBPM(float inBPM, float inBlendTime)
    {
        this.BlendTime = inBlendTime;
        SetBPM(inBPM);
    }

}
