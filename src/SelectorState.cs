using System;
using System.Linq;

using UnityEngine;
/// <summary>
/// Encapsulates the behavior and data of a selector object
/// </summary>
[RequireComponent(typeof(Renderer))]
public class SelectorState : MonoBehaviour
{
    //private members
    bool is_selected;
    Camera cam;
    WorldPoint bound_point;

    //public accessors
    public int Index;
    public Color SelectionColor = Color.red;
    public Color DefaultColor = Color.yellow;
    
    public WorldPoint mBoundPoint { get { return bound_point; } }

    //private variables
    float min_scale = 100;
    float max_scale = 250;

    float min_dist = 200;
    float max_dist = 5000;

    /// <summary>
    /// Unbind the selector, set the default color and find the camera
    /// </summary>
    void Start()
    {
        // Start unbinds the selector, so a bind made before Start runs is cleared.
        Unbind();
        renderer.material.color = DefaultColor;
        cam = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
    }

    /// <summary>
    /// Lockdown the selector to a particular point.
    /// </summary>
    void Update()
    {
        // Update only runs while bound, because Unbind disables the component.
        float dist = (bound_point.mPosition - cam.transform.position).magnitude;
        // Mathf.Lerp clamps t to 0-1, so the scale stays between min_scale and max_scale. With
        // 200/20000 and 100/250, a distance of 10100 gives t 0.5 and a scale of 175.
        float t = (dist - min_dist) / (max_dist - min_dist);    //linear interpolation

        float scale = Mathf.Lerp(min_scale, max_scale, t);
        transform.localScale = new Vector3(scale, scale, scale);

        //set the position to the bound point
        transform.position = bound_point.mPosition;
    }

    /// <summary>
    /// Set the selection state attribute and then update it in the component
    /// </summary>
    /// <param name="inValue"></param>
    public void SetSelectionState(bool inValue)
    {
        // An unchanged state skips the material write. SetColor changes the color without touching
        // is_selected.
        if (inValue == this.is_selected)
            return;

        is_selected = inValue;

        if (is_selected)
            renderer.material.color = SelectionColor;
        else
            renderer.material.color = DefaultColor;
    }

    /// <summary>
    /// Get the selection state attribute
    /// </summary>
    /// <returns></returns>
    public bool GetSelectionState()
    {
        return is_selected;
    }

    /// <summary>
    /// Bind to a point in space for a circle node
    /// </summary>
    /// <param name="inPoint"></param>
    public void BindToPoint(WorldPoint inPoint)
    {
        //if not yet bound then enable updating and rendering
        if (bound_point == null)
        {
            // Updating and rendering are re-enabled only when the selector was unbound. Rebinding
            // a bound selector leaves its visibility as it is.
            this.enabled = true;
            this.renderer.enabled = true;
        }

        bound_point = inPoint;
        transform.position = bound_point.mPosition;
    }

    /// <summary>
    /// Unbind selector from the point, and stop updating it
    /// </summary>
    public void Unbind()
    {
        bound_point = null;
        this.enabled = false;
        this.renderer.enabled = false;
    }
    /// <summary>
    /// public interface to set internal color variable
    /// </summary>
    /// <param name="inNewColor"></param>
    public void SetColor(Color inNewColor)
    {
        renderer.material.color = inNewColor;
    }

    /// <summary>
    /// Set the values for scaling within the object itself
    /// </summary>
    /// <param name="inMinScale"></param>
    /// <param name="inMaxScale"></param>
    /// <param name="inMinDistance"></param>
    /// <param name="inMaxDistance"></param>
    public void SetScale(float inMinScale, float inMaxScale, float inMinDistance, float inMaxDistance)
    {
        // SelectorHandler overwrites the field defaults with these values when it creates each
        // selector.
        this.min_scale = inMinScale;
        this.max_scale = inMaxScale;
        this.min_dist = inMinDistance;
        this.max_dist = inMaxDistance;
    }
    /// <summary>
    /// Turn the renderer off and on without changing the internal activity state of the component
    /// </summary>
    /// <param name="inValue"></param>
    public void IsVisible(bool inValue)
    {
        // Only the renderer is toggled, so Update keeps tracking the bound point while the
        // selector is hidden.
        this.renderer.enabled = inValue;
    }
}
