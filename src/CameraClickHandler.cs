using UnityEngine;

/// <summary>
/// Sits on the camera and turns the left mouse button into click, double click and release events,
/// each with the screen position, the cursor's point on the near plane and the camera ray.
/// </summary>
public class CameraClickHandler : MonoBehaviour
{
    public delegate void MouseDelegate(Vector2 inScreenPos, Vector3 inWorldPos, Ray inScreenRay);
    public event MouseDelegate MouseClicked;
    public event MouseDelegate MouseReleased;
    public event MouseDelegate MouseDoubleClicked;

    /// <summary>
    /// A press this soon after the last one is a double click as well.
    /// </summary>
    public float DoubleClickTime = 0.3f;

    bool mouse_down;
    Vector3 camera_pos;
    Vector3 cursor_world_pos;
    Ray cam_ray;
    float last_click_time = float.MinValue;

    public bool mMouseDown { get { return mouse_down; } }
    public Vector3 mCameraPos { get { return camera_pos; } }
    public Vector3 mCursorWorldPos { get { return cursor_world_pos; } }
    public Ray mCamRay { get { return cam_ray; } }

    void Update()
    {
        Vector3 mouse_pos = Input.mousePosition;
        Vector2 screen_pos = new Vector2(mouse_pos.x, mouse_pos.y);
        cam_ray = GetComponent<Camera>().ScreenPointToRay(mouse_pos);
        camera_pos = transform.position;
        // The ray starts on the near plane, right under the cursor.
        cursor_world_pos = cam_ray.origin;

        if (Input.GetMouseButtonDown(0))
        {
            mouse_down = true;
            if (MouseClicked != null)
                MouseClicked(screen_pos, cursor_world_pos, cam_ray);
            if (Time.time - last_click_time <= DoubleClickTime && MouseDoubleClicked != null)
                MouseDoubleClicked(screen_pos, cursor_world_pos, cam_ray);
            last_click_time = Time.time;
        }

        if (Input.GetMouseButtonUp(0))
        {
            mouse_down = false;
            if (MouseReleased != null)
                MouseReleased(screen_pos, cursor_world_pos, cam_ray);
        }
    }
}
