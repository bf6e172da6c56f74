/*
 * Draws the in-game immediate-mode GUI and feeds generation settings into GlobalGameState every
 * frame. Start lays out fixed rectangles for a settings panel that the top-right logo button opens
 * and closes. OnGUI recomputes the screen-edge rectangles on every call, draws the controls and
 * writes slider and toggle results back into this component's fields. Update then reads those
 * fields: when the toggle for curviness, connections or delete count is off, it draws a random
 * value every frame, and it always scales snap distance by the camera's distance. The bottom row
 * takes a name and mail address for saving the camera and game state, and a Quit button exits.
 */
using UnityEngine;
using System;

public class UIElements : MonoBehaviour
{
    /// <summary>
    /// Skin applied to every control drawn by OnGUI.
    /// </summary>
    public GUISkin CustomSkin;
    /// <summary>
    /// Only its button style is used, for the logo button.
    /// </summary>
    public GUISkin CustomSkinDisabled;
    /**********************************\
    * UI element variables
    \**********************************/
    public int Depth = 1;
    /// <summary>
    /// Left edge of the settings panel's first column, X_1 in Start.
    /// </summary>
    public int ToggleOffset = 25;
    /// <summary>
    /// Margin from the screen edges for the bottom row, the logo and the Quit button, and the left
    /// edge of the two panel rows that have no toggle.
    /// </summary>
    public int LabelOffset = 25;
    /// <summary>
    /// Row pitch of the panel: row n sits Spacing * n pixels from the top, and the logo's top edge
    /// sits at Spacing.
    /// </summary>
    public int Spacing = 25;
    public int ControlHeight = 25;
    /// <summary>
    /// Width of labels, and also of the name field, the Save and Quit buttons, the panel's value
    /// readouts and its last two toggles.
    /// </summary>
    public int LabelWidth = 50;
    public int ToggleWidth = 50;
    public int RandomWidth = 50;
    public int SliderLength = 300;
    /// <summary>
    /// Upper bound of both the connections slider and the random connection count.
    /// </summary>
    public int MaxJunctions = 25;
    public int WhiteSpace = 10; 
    public int ButtonWidth = 100;
    /// <summary>
    /// Scale for the manual curviness slider: Update multiplies the slider's 0..1 value by this.
    /// </summary>
    public float MaxCurviness = 500.0f;
    public int MailEditWidth = 250;
    public int LogEditLength = 750;
     
    /// <summary>
    /// Set by the panel toggles, as are CurvinessManual and DeleteManual: true makes Update use the
    /// slider value, false makes it draw a random one every frame.
    /// </summary>
    public bool ConnectionsManual = false;
    public bool CurvinessManual = false;
    public bool SnapManual = false;
    public bool DeleteManual = false;
    /// <summary>
    /// Copied into GlobalGameState every frame by Update.
    /// </summary>
    public bool EditInidividualCurves = false;
    /// <summary>
    /// Flipped by the logo button; while false, OnGUI skips the whole settings panel.
    /// </summary>
    private bool DrawAdvancedOptions = false;

    /**********************************\
    * Jaltador Logo
    \**********************************/
    public Texture2D JaltadorLogo;
    /// <summary>
    /// Shown instead of JaltadorLogo while the mouse is over the logo button.
    /// </summary>
    public Texture2D JaltadorLogoActive;
    /// <summary>
    /// Panel rectangles are computed once in Start from the layout fields above, so changing those
    /// fields later does not move them.
    /// </summary>
    private Rect connections_label;
    private Rect connections_slider;
    private Rect connections_edit;
    private Rect connections_random;
    private Rect curve_random;
    private Rect curv_label;
    private Rect curve_slider;
    private Rect curve_edit;
    private Rect snap_label;
    private Rect snap_slider;
    private Rect snap_edit;
    private Rect dcount_random;
    private Rect dcount_label;
    private Rect dcount_slider;
    private Rect dcount_edit;
    private Rect edit_curves_label;
    private Rect edit_curves_toggle;
    private Rect imm_label;
    private Rect imm_toggle;

    /// <summary>
    /// Found once in Start, then read every frame by Update for its distance from the origin.
    /// </summary>
    private Camera cam;
    /// <summary>
    /// Starting positions of the panel sliders, kept between frames and changed only by dragging.
    /// </summary>
    private float junction_count_value = 4.0f;
    private float curviness_value = 0.25f;
    /// <summary>
    /// Base snap distance, which Update scales by camera distance before storing it.
    /// </summary>
    private float snap_distance = 800.0f;
    /// <summary>
    /// Fraction in 0..1 handed to GlobalGameState as mDeleteCount; the panel shows 1 as "All".
    /// </summary>
    private float delete_count = 0.5f;

    public bool ImmediateMode = true;

    /// <summary>
    /// Exponent applied to a uniform 0..1 draw; any value above 1 pushes results toward the low
    /// end, so small connection counts come up more often.
    /// </summary>
    public float ConnectionPower = 2.25f;
    /// <summary>
    /// Same bias for the random curviness; with 2, a draw of 0.5 becomes 0.25.
    /// </summary>
    public float CurvinessPower = 2.0f;

    /**********************************\
    * Jaltador Logo
    \**********************************/
    public int JaltadorLogoWidth = 150;


    /// <summary>
    /// Rebuilt on every OnGUI call from the logo texture's size, so it stays in the top-right
    /// corner when the screen size changes.
    /// </summary>
    private Rect jaltador_logo_rect;

    /**********************************\
    * Quit Button
    \**********************************/
    private Rect quit_rect;

    /**********************************\
    * Name edit box
    \**********************************/
    private static readonly string DefaultUsername = "Enter Name";
    /// <summary>
    /// Starts as the placeholder, and SaveGame refuses to save while it still equals it.
    /// </summary>
    private string UserName = DefaultUsername;
    private Rect name_rect;

    /**********************************\
    * Mail edit box
    \**********************************/
    private static readonly string DefaultUserMail = "Enter Mail Address";
    /// <summary>
    /// Same rule as UserName: the placeholder blocks saving.
    /// </summary>
    private string UserMail = DefaultUserMail;
    private Rect mail_rect;

    /**********************************\
    * Game state window
    \**********************************/
    private Rect game_state_rect;
    /// <summary>
    /// Save button, placed right of the mail field.
    /// </summary>
    private Rect send_state_rect;

    /**********************************\
    * Camera Info
    \**********************************/
    public float MinCamScaleDist = 2000.0f;


    public delegate void RenegerateDelegate();
    public event RenegerateDelegate RegeneratePressed;

    public delegate void DeleteDelegate();
    public event DeleteDelegate DeletePressed;

    private DateTime logo_clicked_time = System.DateTime.Now;


    void Start()
    {

        // Keeps whichever Camera FindObjectOfType returns; Update dereferences it without
        // checking, so the scene needs one.
        cam = FindObjectOfType(typeof(Camera)) as Camera;

        // With the defaults the columns come out as X_1 = 25, X_2 = 25 + 50 + 10 = 85, X_3 = 85 +
        // 50 + 10 = 145 and X_4 = 145 + 10 + 300 = 455.
        int X_1 = ToggleOffset;
        int X_2 = X_1 + ToggleWidth + WhiteSpace;
        int X_3 = X_2 + LabelWidth + WhiteSpace;
        int X_4 = X_3 + WhiteSpace + SliderLength;

        //top left 'advanced' row 1:
        snap_label = new Rect(X_1, Spacing * 1, LabelWidth, ControlHeight);
        //slider in the 3rd column:
        snap_slider = new Rect(X_3, Spacing * 1, SliderLength, ControlHeight);
        //value label in the 4th column:
        snap_edit = new Rect(X_4, Spacing * 1, LabelWidth, ControlHeight);

        //top left 'advanced' row 2:
        connections_random = new Rect(X_1, Spacing * 2, ToggleWidth, ControlHeight);
        connections_label = new Rect(X_2, Spacing * 2, LabelWidth, ControlHeight);
        connections_slider = new Rect(X_3, Spacing * 2, SliderLength, ControlHeight);
        connections_edit = new Rect(X_4, Spacing * 2, LabelWidth, ControlHeight);

        //top left 'advanced' row 3:
        curve_random = new Rect(X_1, Spacing * 3, ToggleWidth, ControlHeight);
        curv_label = new Rect(X_2, Spacing * 3, LabelWidth, ControlHeight);
        curve_slider = new Rect(X_3, Spacing * 3, SliderLength, ControlHeight);
        curve_edit = new Rect(X_4, Spacing * 3, LabelWidth, ControlHeight);

        //top left 'advanced' row 4:
        dcount_random = new Rect(X_1, Spacing * 4, ToggleWidth, ControlHeight);
        dcount_label = new Rect(X_2, Spacing * 4, LabelWidth, ControlHeight);
        dcount_slider = new Rect(X_3, Spacing * 4, SliderLength, ControlHeight);
        dcount_edit = new Rect(X_4, Spacing * 4, LabelWidth, ControlHeight);

        //top left 'advanced' row 5:
        edit_curves_label = new Rect(LabelOffset, Spacing * 6, LabelWidth, ControlHeight);
        // Rows 6 and 7 leave row 5 empty, and these toggles sit in the slider column.
        edit_curves_toggle = new Rect(X_3, Spacing * 6, LabelWidth, ControlHeight);

        //top left 'advanced' row 6:
        imm_label = new Rect(LabelOffset, Spacing * 7, LabelWidth, ControlHeight);
        imm_toggle = new Rect(X_3, Spacing * 7, LabelWidth, ControlHeight);
    }

    void Update()
    {
        // Measured from the world origin, not from any target object.
        float camDistFromTarget = (cam.transform.position - Vector3.zero).magnitude;
        // Ratio is 1 at MinCamScaleDist; a camera 4000 units away gives 2 with the default of
        // 2000.
        float curviness_distance_factor = camDistFromTarget / MinCamScaleDist;

        if (CurvinessManual == true)
        {
            // Slider value times MaxCurviness; the default 0.25 gives 125.
            GlobalGameState.Instance.mCurviness = curviness_value * MaxCurviness;
        }
        else
        {
            float random_curviness = Mathf.Pow(UnityEngine.Random.Range(0.0f, 1.0f), CurvinessPower);
            // Raising the distance factor to 0.6 makes curviness grow more slowly than distance; a
            // draw of 0.5 at factor 1 gives 0.25 * 1 * 500 = 125.
            GlobalGameState.Instance.mCurviness = random_curviness * Mathf.Pow(curviness_distance_factor, 0.6f) * 500.0f;
        }

        if (ConnectionsManual == true)
        {
            // Convert.ToInt16 rounds to the nearest integer, and halves go to the even one.
            GlobalGameState.Instance.mJunctionConnections = System.Convert.ToInt16(junction_count_value);
        }
        else
        {
            float random_connections = Mathf.Pow(UnityEngine.Random.Range(0.0f, 1.0f), ConnectionPower);
            // A draw of 0.5 becomes 0.5^2.25 ≈ 0.21, times 25 ≈ 5.26, which rounds to 5; the clamp
            // keeps the count between 1 and MaxJunctions.
            random_connections = Mathf.Clamp((random_connections) * MaxJunctions, 1.0f, MaxJunctions);
            GlobalGameState.Instance.mJunctionConnections = System.Convert.ToInt16(random_connections);
        }

        // Snap distance has no random branch: the default 800 with a camera 4000 away becomes 800
        // * 2^0.65 ≈ 1255.
        GlobalGameState.Instance.mSnapDistance = Mathf.Pow(curviness_distance_factor, 0.65f) * (snap_distance);

        if (DeleteManual == true)
        {
            GlobalGameState.Instance.mDeleteCount = delete_count;
        }
        else
        {
            // Random fraction of at least one half, drawn anew every frame while the manual toggle
            // is off.
            GlobalGameState.Instance.mDeleteCount = UnityEngine.Random.Range(0.5f, 1.0f);
        }

      GlobalGameState.Instance.mEditIndividualCurves = EditInidividualCurves;

        // Fires only on the frame B goes down while LeftShift and D are held, so holding all three
        // keys toggles just once.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.D) && Input.GetKeyDown(KeyCode.B))
        {
            GlobalGameState.Instance.mDebugMode = !GlobalGameState.Instance.mDebugMode;
            CustomLogger.LogToGame(string.Format("Debug Mode: {0}", GlobalGameState.Instance.mDebugMode), CustomLogger.LOGTYPE.MESSAGE);
        }
    }

    void OnGUI()
    {

        // Right-aligned against LabelOffset and sized to the texture, so JaltadorLogo must be
        // assigned.
        jaltador_logo_rect = new Rect((Screen.width - LabelOffset - JaltadorLogo.width), Spacing,
           JaltadorLogo.width, JaltadorLogo.height); 

        // Bottom-right corner, inset by LabelOffset on both axes.
        quit_rect = new Rect(Screen.width - LabelOffset - LabelWidth, Screen.height - LabelOffset - ControlHeight, LabelWidth, ControlHeight);

        name_rect = new Rect(LabelOffset, Screen.height - ControlHeight - LabelOffset, LabelWidth, ControlHeight);
        // With the defaults the bottom row runs, left to right: name at x 25 with width 50, mail
        // at 85 with width 250, Save at 345 and the log line at 405.
        mail_rect = new Rect(LabelOffset + LabelWidth + WhiteSpace, Screen.height - ControlHeight - LabelOffset, MailEditWidth, ControlHeight);
        send_state_rect = new Rect(LabelOffset + LabelWidth + MailEditWidth + (WhiteSpace * 2), Screen.height - ControlHeight - LabelOffset, LabelWidth, ControlHeight);
        // Uses half the bottom margin, by integer division, so the log line sits slightly lower
        // than the other bottom controls.
        game_state_rect = new Rect(LabelOffset + (LabelWidth * 2) + MailEditWidth + (WhiteSpace * 3), Screen.height - ControlHeight - LabelOffset / 2, LogEditLength, ControlHeight);



        GUI.depth = Depth;
        GUI.skin = CustomSkin;
        /**********************************/
        /* Top right logo button          */
        /**********************************/
        Texture2D jaltador_logo_texture = JaltadorLogo;
        // Checks the hover on the current event's mouse position, so the texture swap follows
        // every repaint.
        if (jaltador_logo_rect.Contains(Event.current.mousePosition))
        {
            jaltador_logo_texture = JaltadorLogoActive;
        }

        // Styled with the alternate skin's button style instead of CustomSkin's.
        if (GUI.Button(jaltador_logo_rect, jaltador_logo_texture, CustomSkinDisabled.button))
        {
            DrawAdvancedOptions = !DrawAdvancedOptions;

        }
        /**********************/
        /* Advanced Menu      */
        /**********************/

        if (DrawAdvancedOptions == true)
        {
            // Toggle on means manual. The slider and its readout are drawn only then, and a hidden
            // slider keeps its last value for when it returns.
            ConnectionsManual = GUI.Toggle(connections_random, ConnectionsManual, string.Empty);
            GUI.Label(connections_label, "Connections");
            if (ConnectionsManual == true)
            {
                junction_count_value = GUI.HorizontalSlider(connections_slider, junction_count_value, 1.0f, MaxJunctions);
                // Readout shows the rounded count that Update will store.
                GUI.Label(connections_edit, System.Convert.ToInt16(junction_count_value).ToString());
            }

            CurvinessManual = GUI.Toggle(curve_random, CurvinessManual, string.Empty);
            GUI.Label(curv_label, "Curviness");
            if (CurvinessManual == true)
            {
                curviness_value = GUI.HorizontalSlider(curve_slider, curviness_value, 0.0f, 1.0f);
                GUI.Label(curve_edit, curviness_value.ToString());
            }

            GUI.Label(snap_label, "Snap Distance");
                // Always drawn; the 100 to 2000 range is the base that Update then scales by
                // camera distance.
                snap_distance = GUI.HorizontalSlider(snap_slider, snap_distance, 100.0f, 2000.0f);
                GUI.Label(snap_edit, snap_distance.ToString());

            DeleteManual = GUI.Toggle(dcount_random, DeleteManual, string.Empty);
            GUI.Label(dcount_label, "Curves To Delete");
            if (DeleteManual == true)
            {
                delete_count = GUI.HorizontalSlider(dcount_slider, delete_count, 0.0f, 1.0f);
                string dcount_string = string.Empty;
                // Exactly 1.0 is reached by dragging to the slider's end; anything lower shows the
                // raw fraction.
                if (delete_count == 1.0f)
                {
                    dcount_string = "All";
                }
                else
                {
                    dcount_string = delete_count.ToString();
                }
                GUI.Label(dcount_edit, dcount_string);

            }

            GUI.Label(edit_curves_label, "Edit Single Lines");
            EditInidividualCurves = GUI.Toggle(edit_curves_toggle, EditInidividualCurves, string.Empty);

            GUI.Label(imm_label, "Immediate Mode");
            ImmediateMode = GUI.Toggle(imm_toggle, ImmediateMode, string.Empty);
        }



        /**********************/
        /* Name and Mail Rect */
        /**********************/
        UserName = GUI.TextField(name_rect, UserName);
        UserMail = GUI.TextField(mail_rect, UserMail);
        // A click calls SaveGame at once, from within the GUI event.
        if (GUI.Button(send_state_rect, "Save"))
        {
            SaveGame();
        }
        // Shows the latest message logged through CustomLogger, including SaveGame's results.
        GUI.Label(game_state_rect, CustomLogger.LastLog);

        /***************/
        /* Quit Button */
        /***************/
        if (GUI.Button(quit_rect, "Quit"))
        {
            // Application.Quit has no effect when running inside the editor.
            Application.Quit();
        }
    }



    /// <summary>
    /// Checks run in order and stop at the first failure, each logged as an error. Only the exact
    /// placeholder text counts as missing, so any other value, an empty one included, goes on to
    /// GlobalGameState.
    /// </summary>
    void SaveGame()
    {
        if (UserName == DefaultUsername)
        {
            CustomLogger.LogToGame(string.Format("Unable to save game: no username specified"), CustomLogger.LOGTYPE.ERROR);
            return;
        }

        if (UserMail == DefaultUserMail)
        {
            CustomLogger.LogToGame(string.Format("Unable to save game: no mail address specified"), CustomLogger.LOGTYPE.ERROR);
            return;
        }

        // Looks the camera up again instead of reusing cam.
        UnityEngine.Object cameraObject = FindObjectOfType(typeof(Camera));
        if (cameraObject == null)
        {
            CustomLogger.LogToGame("Unable to save game: can't query camera from scene", CustomLogger.LOGTYPE.ERROR);
            return;
        }

        Camera go_camera = cameraObject as Camera;

        // Packs the position, the rotation as Euler angles, the near and far clip planes as x and
        // y of a Vector2, and the field of view.
        CameraPackage cpack = new CameraPackage(go_camera.transform.position, go_camera.transform.rotation.eulerAngles, new Vector2(go_camera.nearClipPlane, go_camera.farClipPlane), go_camera.fieldOfView);

        string error_msg = string.Empty;
        // GlobalGameState fills error_msg, and it is reported only when the call returns false.
        bool succes = GlobalGameState.Instance.SaveGame(UserName, UserMail, cpack, out error_msg);

        if (!succes)
        {
            CustomLogger.LogToGame(string.Format("Unable to save game: {0}", error_msg), CustomLogger.LOGTYPE.ERROR);
        }
        else
        {
            CustomLogger.LogToGame(string.Format("Successfully saved game for: {0}", UserName), CustomLogger.LOGTYPE.MESSAGE);
        }
    }
}
