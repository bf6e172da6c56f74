using System;

using Vectrosity;
using UnityEngine;

/// <summary>
/// Handles the usage of the pulse as it moves along a curve
/// </summary>
public class MovePulse : MonoBehaviour
{
    /// <summary>
    /// Vector line to follow
    /// </summary>
    public VectorLine Curve;

    /// <summary>
    /// Curve for scaling the pulse as it moves
    /// </summary>
    public AnimationCurve ScaleCurve;

    /// <summary>
    /// Camera for making sure that the particle always faces the camera
    /// </summary>
    public Camera CameraLoc;

    /// <summary>
    /// location along the curve to follow
    /// </summary>
    Vector3 curve_loc;

    /// <summary>
    /// Current scale value
    /// </summary>
    Vector3 scale;

    /// <summary>
    /// Object scale, affects all axes equally.  Since scale is often multiple, this will reduce the scale
    /// of the particle without making the curve size smaller.
    /// </summary>
    public float ObjectScale = 0.2f;

    /// <summary>
    /// Time between beat cycle iterations, used to delay this particle relative to the overall beat cycle
    /// </summary>
    public float CycleDelay;

    /// <summary>
    /// The color of the curve that you are following
    /// </summary>
    public Color BlendColor;

    /// <summary>
    /// The color of the pulse when no curve is being followed
    /// </summary>
    public Color OriginalColor;

    /// <summary>
    /// Name of the color variable, as used by Unity lighting standards.  
    /// </summary>
    public string ColorProperty = "_TintColor";
    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        //assign this particles initial scale
        scale = new Vector3(ObjectScale, ObjectScale, ObjectScale);
        // This replaces any camera assigned in the inspector with the first camera found, and
        // Update needs it to be non-null for LookAt.
        CameraLoc = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
        // This lets a pulse on a curve that gets deleted move to another curve instead of keeping
        // a reference to the removed line.
        GlobalGameState.Instance.CurveDeleted += this.onCurveDeleted;
    }
    /// <summary>
    /// If the curve that we are currently following is deleted, all pulses following it must get a new
    /// curve
    /// </summary>
    /// <param name="inVectorLine"></param>
    void onCurveDeleted(VectorLine inVectorLine)
    {
        if (inVectorLine == Curve)
        {
            int new_curve_index = UnityEngine.Random.Range(0, GlobalGameState.Instance.mVectorLineCount);
            Curve = GlobalGameState.Instance.mVectorLines[new_curve_index];
        }
    }
    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // With no curve, the pulse stays where it last was and keeps its last scale.
        if (Curve == null)
            return;

        float beat_time = PaceMaker.Instance.GetBeatTime();
        // CycleDelay staggers pulses that share a curve. A negative result wraps into the previous
        // cycle, so beat 0.1 with delay 0.3 gives -0.2, which becomes 0.8.
        float curve_time = beat_time - CycleDelay;
        if (curve_time < 0)
            curve_time = 1.0f - Mathf.Abs(curve_time);

        // GetPoint3D01 takes a 0-1 fraction along the line, which matches the 0-1 range of the
        // beat time.
        curve_loc = Curve.GetPoint3D01(curve_time);
        transform.position = curve_loc;

        //get the scale factor
        float scaletime = ScaleCurve.Evaluate(curve_time);
        // The size follows the curve width, so pulses on thicker curves are larger. A width of 5
        // with ObjectScale 0.2 gives 1.0 times the curve value.
        float val = scaletime * Curve.lineWidth * ObjectScale;
        scale.x = val;
        scale.y = val;
        scale.z = val;
        transform.localScale = scale;

        //make sure the curve particle always connects with the camera
        transform.LookAt(CameraLoc.transform.position, CameraLoc.transform.up);
    }

    /// <summary>
    /// Set the color value.
    /// </summary>
    /// <param name="inColor"></param>
    public void SetColor(UnityEngine.Color inColor)
    {
        // Alpha is forced to 1, so the pulse is opaque whatever alpha the caller passes.
        OriginalColor = new Color(inColor.r, inColor.g, inColor.b, 1.0f);
        this.renderer.material.SetColor(ColorProperty, OriginalColor);
    }
}
