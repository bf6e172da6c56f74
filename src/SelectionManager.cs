using System;
using System.Linq;

using UnityEngine;
using Vectrosity;
/// <summary>
/// Object that handles the distribution of selection events across different objects
/// 
/// Because the level editor is modal, so objects need to be selectable in multiple ways, and
/// some show up in multiple select modes and require special, designed for the mode, client updates
/// </summary>
public class SelectionManager
{
    //instance for singleton pattern
    private static SelectionManager instance = null;
    /// <summary>
    /// This is created on first access, and the constructor looks up the camera then. If no camera
    /// with a CameraClickHandler exists at that moment, clicks are never subscribed, and the
    /// instance is kept, so it is not retried.
    /// </summary>
    public static SelectionManager Instance
    {
        get
        {
            if (instance == null)
                instance = new SelectionManager();
            return instance;
        }
    }

    //delegate for object selection changes
    public enum SelectedObject { CURVE, SELECTOR, JUNCTION, NONE };
    /// <summary>
    /// inSelectedObject is a VectorLine for CURVE, a GameObject for SELECTOR and JUNCTION, and null
    /// for NONE. Listeners cast it according to the type.
    /// </summary>
    public delegate void SelectionChangedDelegate(SelectedObject inSelectedObjectType, object inSelectedObject);
    public event SelectionChangedDelegate SelectionChanged;
    //delegate for target selection changes
    public delegate void TargetChangedDelegate(Transform inTransform);
    public event TargetChangedDelegate TargetChanged;

    //reference to the camera click handler so we can get mouse input
    CameraClickHandler click_handler;

    //public accessors for getting values
    public VectorLine mSelectedVectorLine { get { return selected_vector_line; } }
    public GameObject mSelectedSelector { get { return selected_selector; } }
    public GameObject mSelectedJunction { get { return selected_junction; } }
    public GameObject mTargetJunction { get { return target_junction; } }
    public SelectedObject mCurrentSelectedObject { get { return selected_object; } }

    VectorLine selected_vector_line;
    GameObject selected_selector;
    GameObject selected_junction;
    GameObject target_junction;                     //written when the selected junction is double clicked

    SelectedObject selected_object = SelectedObject.NONE;
    //selection layers so selecting a vectorline can be different than selecting the selector object
    public int mSelectorLayer = 8;
    public int mJunctionLayer = 9;
    //ray distances to cast
    public float mRayDistance = 100000.0f;
    //the width of the curve in pixels for a valid selection
    public int mCurveSelectionWidth = 5;
    //enforce a singleton pattern
    private SelectionManager() 
    {
        //get the camera handler and register this class to be updated
        UnityEngine.Object cam = GameObject.FindObjectOfType(typeof(Camera));
        if (cam == null)
        {
            CustomLogger.LogToGame("Unable to find camera for selection management...", CustomLogger.LOGTYPE.EXCEPTION);
            return;
        }
        CameraClickHandler handler = ((Camera)cam).GetComponent<CameraClickHandler>();

        if (handler == null)
        {
            CustomLogger.LogToGame("Unable to find camera click handler for selection management...", CustomLogger.LOGTYPE.EXCEPTION);
            return;
        }

        handler.MouseClicked += this.onMouseClicked;
        handler.MouseReleased += this.onMouseReleased;
        handler.MouseDoubleClicked += this.onMouseDoubleClicked;
     }

    /// <summary>
    /// Capture when mouse has been released from being held.
    /// </summary>
    void onMouseReleased(Vector2 inScreenPos, Vector3 inWorldPos, Ray inScreenRay)
    {
        
    }

    /// <summary>
    /// Capture single mouse clicks selected and set the position, mouse up/down delegates separate
    /// </summary>
    void onMouseClicked(Vector2 inScreenPos, Vector3 inWorldPos, Ray inScreenRay)
    {
        //attempt to get a new selected junction
        selected_junction = GetNewJunction(inScreenRay);
        // The priority is junction, then selector, then curve, whatever their distance from the
        // camera. Junction and selector references are overwritten on every click, even with null.
        if (selected_junction != null)
        {
            selected_object = SelectedObject.JUNCTION;
            //send out notice that the selection type has changed to a junction
            if (SelectionChanged != null)
                SelectionChanged(SelectedObject.JUNCTION, selected_junction);
            return;
        }
        
        //attempt to get a new selected selector
        selected_selector = GetNewSelector(inScreenRay);
        if (selected_selector != null)
        {
            selected_object = SelectedObject.SELECTOR;
            //send out notice that the selection type has changed to a selector
            if (SelectionChanged != null)
                SelectionChanged(SelectedObject.SELECTOR, selected_selector);

            return;
        }
        //attempt to get a new vector line
        VectorLine new_selected_vector_line = null;
        // Curves are only picked while individual curve editing is on. Otherwise a click that
        // misses junctions and selectors deselects.
        if (GlobalGameState.Instance.mEditIndividualCurves)
             new_selected_vector_line = GetNewVectorLine(inScreenPos);

        if (new_selected_vector_line != null)
        {
            selected_object = SelectedObject.CURVE;
            // selected_vector_line is only written on a curve hit, so it keeps the previous curve
            // when a click picks something else or nothing.
            selected_vector_line = new_selected_vector_line;
            //send out notice that the selection type has changed to a vector line
            if (SelectionChanged != null)
                SelectionChanged(SelectedObject.CURVE, new_selected_vector_line);

            return;
        }

        //if none of the above found then there's nothing selected/we are probably deselecting
        selected_object = SelectedObject.NONE;

        // NONE is broadcast for an empty click, and listeners respond by hiding the selectors.
        if (SelectionChanged != null)
            SelectionChanged(SelectedObject.NONE, null);
    }

    void onMouseDoubleClicked(Vector2 inScreenPos, Vector3 inWorldPos, Ray inScreenRay)
    {
        //attempt to get a new selected junction
        GameObject new_selected_junction = GetNewJunction(inScreenRay);
        if (new_selected_junction == null)
            return;
        target_junction = new_selected_junction;
        //send out notice that the target selection type has changed to a junction (although this may be immiediately overwritten
        //by junction creation)
        if (TargetChanged != null)
            TargetChanged(target_junction.transform);
    }

    /// <summary>
    /// Cast a new ray to select a new selector object
    /// </summary>
    /// <param name="inRay"></param>
    /// <returns></returns>
    public GameObject GetNewSelector(Ray inRay)
    {
        RaycastHit hit;

        //check to make sure our ray hit a selector
        if (!Physics.Raycast(inRay, out hit, mRayDistance, 1 << mSelectorLayer)) 
            return null;
                                                        
        // Physics.Raycast reports the nearest collider on the masked layer within mRayDistance.
        return hit.collider.gameObject;
    }
    /// <summary>
    /// Gets a new selected junction
    /// </summary>
    /// <param name="inRay"></param>
    /// <returns></returns>
    public GameObject GetNewJunction(Ray inRay)
    {
        RaycastHit hit;

        //check to make sure our ray hit a junction
        if (!Physics.Raycast(inRay, out hit, mRayDistance, 1 << mJunctionLayer)) 
            return null;
                                                        
        return hit.collider.gameObject;
    }

    /// <summary>
    /// Get the first vector line that is selected at the mouse position
    /// </summary>
    /// <param name="inMousePos"></param>
    /// <returns></returns>
    public VectorLine GetNewVectorLine(Vector2 inMousePos)
    {
        // Lines are checked in list order, and the first one within tolerance wins even if a later
        // line is closer to the cursor.
        foreach (VectorLine i in GlobalGameState.Instance.mVectorLines)
        {
            if (!i.Selected(inMousePos, mCurveSelectionWidth))
                continue;
            return i;
        }
        return null;
    }
}
