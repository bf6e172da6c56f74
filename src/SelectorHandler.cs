using System;
using System.Collections.Generic;
using System.Linq;
using Vectrosity;
using UnityEngine;
/// <summary>
/// Manages the instantiation and binding of the selector objects in the game
///
/// The 4 curve points are represented by instances of a selector object, which can be 
/// moved to spline the curve.  This will bind, unbind the selector objects to 
/// the vector lines in the game as selections are made
/// </summary>
public class SelectorHandler : MonoBehaviour
{
    //number of selector objects to create.  Should always define the number of
    //points for the curve... since all curves have 4 points, this should always be
    //4 in this implementation of the game
    public int CurveSelectorAmount = 4;
    //selection ray layer for selector objects
    public int SelectorLayer = 8;

    //object for selection
    public Transform Selector;
    public Camera Camera;

    //the scale of the selector should be min when the selector is closest
    //to the camera and max when the selector is furtherst from the camera.
    public float MinScale = 100;
    public float MaxScale = 250;

    public float MinDistScale = 200;
    public float MaxDistScale = 20000;

    //the selector objects
    SelectorState[] selectors;

    //the currently active selector
    SelectorState active_selector;
    //save the location where the active selector was selected for translation movements
    Vector3 active_selector_loc;
    //reference to the active vector line for junction connection and other delegates
    VectorLine active_vector_line;    
    //reference to the camera click handler so we can get mouse input
    CameraClickHandler click_handler;

    public SelectorHandler() { }

    /// <summary>
    /// Pre-initialize selector
    /// </summary>
    void Awake()
    {
        // This is registered in Awake rather than Start, so a GameInitialized raised during
        // another object's Start is still caught.
        GlobalGameState.Instance.GameInitialized += this.onGameInitialized;
    }

    /// <summary>
    /// Initialize for clicking and unclicking the cylinder, as well as initializing the
    /// active state and located the camera object/handler
    /// </summary>
    void Start()
    {
        // This may be the first access to SelectionManager, which creates it, so the camera and
        // its click handler must already exist here.
        SelectionManager.Instance.SelectionChanged += this.onSelectionChanged;

        //find camera if we need to
        if (Camera == null)
            Camera = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
        
        //find the camera input handler and register for mouse clicks
        click_handler = Camera.GetComponent<CameraClickHandler>();
        // When this check fails, the method returns before the curve change and curve delete
        // events are subscribed.
        if (click_handler == null)
        {
            CustomLogger.LogToGame("Selector is unable to register to click handler...", CustomLogger.LOGTYPE.EXCEPTION);
            return;
        }
        click_handler.MouseReleased += this.onMouseReleased;

        GlobalGameState.Instance.CurveChanged += this.onCurveChanged;
        GlobalGameState.Instance.CurveDeleted += this.onCurveDeleted;
    }
    /// <summary>
    /// If no curve is being moved then turn off the selector
    /// </summary>
    /// <param name="inVectorLine"></param>
    void onCurveDeleted(VectorLine inVectorLine)
    {
        if (active_vector_line == inVectorLine)
        {
            DeactivateSelectors();
            active_vector_line = null;
        }
    }
    /// <summary>
    /// Update.  We only update the active selector and its bound point if it has 
    /// been selected and we are currently influencing it
    /// </summary>
    void Update()
    {
        // Dragging only happens while the button is held and a selector has been clicked; without
        // a click handler (see Start) there is no drag.
        if (click_handler == null || !click_handler.mMouseDown)
            return;
        
        //make sure that we've got an active selector
        if (active_selector == null)
            return;

        //get the distance from the current object
        float dist = (active_selector_loc - click_handler.mCameraPos).magnitude;

        //project a point at that distance
        Vector3 new_pos = click_handler.mCursorWorldPos;
        // The point is placed along the camera ray through the cursor at the distance measured
        // from where it was when selected. This keeps its depth from drifting across frames.
        Ray out_ray = click_handler.mCamRay;

        //translate the selected object on those axes
        active_selector.mBoundPoint.mPosition = out_ray.direction.normalized * dist + new_pos;
        //update the vector lines accordingly
        UpdateBoundCurve();
    }
    /// <summary>
    /// Bind the 4 selector objects to the 4 locations on the selected curve
    /// </summary>
    /// <param name="inLine"></param>
    void BindSelectorsToNewCurve(VectorLine inLine)
    {
        // A null curve leaves the current binding untouched.
        if (inLine == null)
            return;

        //command selectors to be visible
        foreach (SelectorState i in selectors)
            i.IsVisible(true);

        //get all of the points
        WorldPoint[] points = GlobalGameState.Instance.mLineToPoints[inLine];
        
        //set the location in space for each of the points
        for (int i = 0; i < points.Length; i++)
        {
            // The points array indexes selectors directly, so a curve must have no more points
            // than CurveSelectorAmount.
            selectors[i].SetSelectionState(false);
            selectors[i].BindToPoint(points[i]);
        }
        active_vector_line = inLine;
        // Binding a new curve clears the active selector, so a selector must be clicked again
        // before dragging.
        active_selector = null;
    }

    /// <summary>
    /// Deselect the old selector, and change it and its offset to the new one
    /// </summary>
    /// <param name="inNewSelector"></param>
    void ChangeActiveSelector(GameObject inNewSelector)
    {
        //disable the old selection
        if (active_selector != null)
            active_selector.SetSelectionState(false);

        //change the new selection
        active_selector = inNewSelector.GetComponent<SelectorState>();
        // This start position fixes the drag depth in Update and is restored on release before the
        // curve is changed.
        active_selector_loc = active_selector.mBoundPoint.mPosition;

        active_selector.SetSelectionState(true);
    }

    //instantiate the control objects
    void onGameInitialized()
    {
        //array the size of curve selectors
        selectors = new SelectorState[CurveSelectorAmount];
        //log start code
        CustomLogger.LogToGame(String.Format("Creating: {0} selector objects...", CurveSelectorAmount), CustomLogger.LOGTYPE.MESSAGE);
       
        // The index stored below is what lets release handling tell curve ends (first and last)
        // from inner control points.
        for (int i = 0; i < CurveSelectorAmount; i++)
        {
            //create the transform
            Transform selector_transform = (Transform)Instantiate(Selector);
            if (selector_transform == null)
            {
                CustomLogger.LogToGame(String.Format("Unable to successfully create selector object: {0}", i), CustomLogger.LOGTYPE.ERROR);
                continue;
            }
            //get the selector state
            SelectorState selector_state = selector_transform.GetComponent<SelectorState>();
            selector_state.SetScale(MinScale, MaxScale, MinDistScale, MaxDistScale);
            //set the correct layer
            selector_state.gameObject.layer = SelectorLayer;
            //set the correct index
            selector_state.Index = i;
            //add it to our container
            selectors[i] = selector_state;
        }
        active_selector = null;
    }

    /// <summary>
    /// Capture ending mouse input and adjust graph accordingly.  This is the end of participation
    /// in the selector object.  
    /// </summary>
    void onMouseReleased(Vector2 inScreenPos, Vector3 inWorldPos, Ray inScreenRay)
    {
        //add the new selector point to the original points
        if (active_selector == null)
            return;

        //this node doesn't contribute - would result in a circular path
        if (active_selector.Index > 0 && active_selector.Index < CurveSelectorAmount - 1)
            return;

        //copy the original line array and set it afterwards
        List<WorldPoint> new_point_array = new List<WorldPoint>(GlobalGameState.Instance.mLineToPoints[active_vector_line]);
        
        //get the new points (if there is one)
        WorldPoint new_point = active_selector.mBoundPoint;
        // Only the first and last selectors reach this point. target_point stays null if no
        // junction is hit and every loaded junction is excluded below.
        WorldPoint target_point = null;
        
        //pull out new target point
        GameObject target = SelectionManager.Instance.GetNewJunction(inScreenRay);
        //if selected, do real node calcs
        if (target != null) 
        {
            // Junction objects are expected to carry a JunctionState holding the point they
            // represent.
            JunctionState target_junction = target.GetComponent<JunctionState>();
            target_point = target_junction.mBoundPoint;
        }    
        else                                                                    //default to nearest
        {
            // The fallback is the nearest junction by straight distance. It skips the point itself
            // and any point already on this curve, so an end can't snap onto the curve's own
            // points.
            float dist, min_dist = float.MaxValue;
            
            foreach (WorldPoint i in GlobalGameState.Instance.mLoadedJunctions)
            {
                //only check other points that aren't the original point or points already in use
                if (i.mNumber == new_point.mNumber || new_point_array.Contains(i))                                                                    
                        continue;

                dist = (i.mPosition - new_point.mPosition).magnitude;

                if (dist < min_dist)
                {
                    min_dist = dist;
                    target_point = i; 
                }
            }
        }
        //make sure that we are setting the point where we started or else we
        //will get translations of swapped junctions.  This value will get modified in ChangePointForCurve.
        active_selector.mBoundPoint.mPosition = active_selector_loc;

        // The selector index tells which slot of the curve is replaced, and target_point may be
        // null here.
        GlobalGameState.Instance.ChangePointForCurve(new_point, target_point, active_vector_line, active_selector.Index);
    }

    void onSelectionChanged(SelectionManager.SelectedObject inSelectedObjectType, object inSelectedObject)
    {
        // JUNCTION and NONE hide the selectors but keep active_vector_line, so a later
        // CurveChanged for that line rebinds them and shows them again.
        switch (inSelectedObjectType)
        {
            case SelectionManager.SelectedObject.CURVE:
                BindSelectorsToNewCurve((VectorLine)inSelectedObject);
                break;
            case SelectionManager.SelectedObject.SELECTOR:
                ChangeActiveSelector((GameObject)inSelectedObject);
                break;
            case SelectionManager.SelectedObject.JUNCTION:
                DeactivateSelectors();
                active_selector = null;
                break;
            case SelectionManager.SelectedObject.NONE:
                DeactivateSelectors();
                active_selector = null;
                break;
        }

    }

    /// <summary>
    /// When the selector is moved, the curve must be updated as well to reflect that
    /// </summary>
    public void UpdateBoundCurve()
    {
        // Positions are taken in selector index order, which must match the point order of the
        // curve for MakeSpline.
        Vector3[] new_points = new Vector3[selectors.Length];

        for (int i = 0; i < selectors.Length; i++)
        {
            new_points[i] = selectors[i].mBoundPoint.mPosition;
        }
        active_vector_line.MakeSpline(new_points);
    }

    /// <summary>
    /// Rebind the selectors to the new locations on the curve as necesary
    /// </summary>
    /// <param name="inCurve"></param>
    /// <param name="inWorldPoints"></param>
     void onCurveChanged(VectorLine inCurve, WorldPoint[] inWorldPoints)
    {
        //if this curve isn't the one that I'm attached to, then nevermind
        if (inCurve != active_vector_line)
            return;

        // Rebinding sets the active selector to null, which ends any drag in progress.
        BindSelectorsToNewCurve(inCurve);
    }

    //turn off all the selectors
    void DeactivateSelectors()
    {
        // selectors stays null until GameInitialized has fired.
        if (selectors == null)
            return;

        foreach (SelectorState i in selectors)
            i.IsVisible(false);
    }
}
