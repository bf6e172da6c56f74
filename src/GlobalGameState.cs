using System.Collections.Generic;

using UnityEngine;
using Vectrosity;

/// <summary>
/// Holds the loaded level and the settings of the game. At Start it downloads and loads the newest
/// level, places the camera, makes the junctions and pulses and announces that the game is ready.
/// </summary>
public class GlobalGameState : MonoBehaviour
{
    private static GlobalGameState instance;
    /// <summary>
    /// Found in the scene on first access, so callers may ask before this object's Awake.
    /// </summary>
    public static GlobalGameState Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType(typeof(GlobalGameState)) as GlobalGameState;
            return instance;
        }
    }

    //prefabs for the junction and pulse objects
    public Transform Junction;
    public Transform Pulse;

    public delegate void GameInitializedDelegate();
    public event GameInitializedDelegate GameInitialized;
    public delegate void CurveChangedDelegate(VectorLine inCurve, WorldPoint[] inWorldPoints);
    public event CurveChangedDelegate CurveChanged;
    public delegate void CurveDeletedDelegate(VectorLine inCurve);
    public event CurveDeletedDelegate CurveDeleted;

    /**********************************\
    * The loaded level
    \**********************************/
    private List<WorldPoint> world_points = new List<WorldPoint>();
    private Dictionary<VectorLine, WorldPoint[]> line_to_points = new Dictionary<VectorLine, WorldPoint[]>();
    private List<VectorLine> vector_lines = new List<VectorLine>();
    private List<WorldPoint> loaded_junctions = new List<WorldPoint>();
    public List<WorldPoint> mWorldPoints { get { return world_points; } }
    public Dictionary<VectorLine, WorldPoint[]> mLineToPoints { get { return line_to_points; } }
    public List<VectorLine> mVectorLines { get { return vector_lines; } }
    public int mVectorLineCount { get { return vector_lines.Count; } }
    public List<WorldPoint> mLoadedJunctions { get { return loaded_junctions; } }

    /**********************************\
    * Settings, written by UIElements every frame
    \**********************************/
    public float mCurviness { get; set; }
    public int mJunctionConnections { get; set; }
    public float mSnapDistance { get; set; }
    public float mDeleteCount { get; set; }
    public bool mEditIndividualCurves { get; set; }
    public bool mDebugMode { get; set; }

    void Start()
    {
        XMLDownloader downloader = new XMLDownloader();
        if (!downloader.DownloadData())
        {
            CustomLogger.LogToGame(string.Format("Unable to download level: {0}", downloader.Log), CustomLogger.LOGTYPE.ERROR);
            return;
        }

        CurveLoader loader = new CurveLoader(downloader.mXMLAsText);
        if (!loader.LoadDataFromXML())
        {
            CustomLogger.LogToGame(string.Format("Unable to load level: {0}", CustomLogger.LastLog), CustomLogger.LOGTYPE.ERROR);
            return;
        }
        world_points = loader.mWorldPoints;
        line_to_points = loader.mLineToPoints;
        vector_lines = loader.mVectorCurves;
        loaded_junctions = loader.mJunctions;

        //place the camera as the level was made
        CameraPackage camera_settings = loader.CameraSettings;
        Camera cam = Camera.main;
        cam.transform.position = camera_settings.mPosition;
        cam.transform.rotation = Quaternion.Euler(camera_settings.mRotation);
        cam.nearClipPlane = camera_settings.mClippingPlanes.x;
        cam.farClipPlane = camera_settings.mClippingPlanes.y;
        cam.fieldOfView = camera_settings.mFieldOfView;

        foreach (WorldPoint point in loaded_junctions)
        {
            Transform junction_transform = (Transform)Instantiate(Junction);
            junction_transform.position = point.mPosition;
            junction_transform.gameObject.layer = SelectionManager.Instance.mJunctionLayer;
            junction_transform.GetComponent<JunctionState>().mBoundPoint = point;
        }

        //one pulse per curve, in the colour of the curve's first point
        foreach (VectorLine curve in vector_lines)
        {
            MovePulse pulse = ((Transform)Instantiate(Pulse)).GetComponent<MovePulse>();
            pulse.Curve = curve;
            pulse.SetColor(line_to_points[curve][0].mColor);
        }

        if (GameInitialized != null)
            GameInitialized();
    }

    void Update()
    {
        PaceMaker.Instance.Update();
    }

    /// <summary>
    /// Writes the curves as they stand and uploads them; outError tells why when it returns false.
    /// </summary>
    public bool SaveGame(string inName, string inMail, CameraPackage inCameraPackage, out string outError)
    {
        outError = string.Empty;
        CurveWriter writer = new CurveWriter();
        if (!writer.CreateXMLFromCurves(inName, inMail, inCameraPackage, string.Empty))
        {
            outError = CustomLogger.LastLog;
            return false;
        }

        XMLUploader uploader = new XMLUploader(inName, writer.mXML);
        if (!uploader.UploadLevelCR())
        {
            outError = uploader.mLog;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Puts inNewPoint (when there is one) at inIndex of the curve, reshapes the curve through its
    /// points and announces the change.
    /// </summary>
    public void ChangePointForCurve(WorldPoint inOldPoint, WorldPoint inNewPoint, VectorLine inCurve, int inIndex)
    {
        WorldPoint[] points = line_to_points[inCurve];
        if (inNewPoint != null)
            points[inIndex] = inNewPoint;

        Vector3[] new_points = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            new_points[i] = points[i].mPosition;
        }
        inCurve.MakeSpline(new_points);

        if (CurveChanged != null)
            CurveChanged(inCurve, points);
    }
}
