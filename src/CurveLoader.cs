using Vectrosity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

/// <summary>
/// Simple essential object that takes in an xml and spawns PolyLines with a little width.
/// Curve Loader does not remove these again from the scene however. 
/// </summary>
public class CurveLoader
{
    /// <summary>
    /// PolyLine means Vertex array. Roughly equals to one line.
    /// </summary>
    private static string point_container_identifier = "Points";
    private static string point_identifier = "Point";

    private static string object_identifier = "CurveObject";

    private static string curve_container_identifier = "PolyLines";
    private static string curve_identifier = "PolyLine";
    private static string vertex_identifier = "Vertex";
    private static string cam_identifier = "Camera";
    private static string user_identifier = "User";

    /// <summary>
    /// XML attributes
    /// </summary>
    private static string point_width_attr = "width";
    private static string point_number_attr = "number";
    private static string point_position_attr = "position";
    private static string point_color_attr = "color";
    private static string curve_number_attr = "number";
    private static string vertex_number_attr = "number";
    private static string vertex_point_attr = "point";
    private static string cam_pos_attr = "position";
    private static string cam_rot_attr = "rotation";
    private static string cam_clip_attr = "clipping";
    private static string cam_fov_attr = "fov";
    private static string user_name_attr = "name";

    private static string curve_name_prefix = "curve_";

    /// <summary>
    /// Enumerator for what line style will be created.
    /// This is basically used for debugging purposes.
    /// </summary>
    public enum LINE_STYLE { SPLINE, LINE };

    /// <summary>
    /// Member variables
    /// </summary>
    private string xml_string;
    /// <summary>
    /// Setting this property reparses immediately, so assigning a string re-runs LoadDataFromXML
    /// and adds to the point and line maps kept from earlier loads.
    /// </summary>
    public string mXMLString
    {
        get
        {
            return xml_string;
        }
        set
        {
            xml_string = value;
            LoadDataFromXML();
        }
    }

    private CameraPackage camera_settings;
    public CameraPackage CameraSettings
    {
        get
        {
            return camera_settings;
        }
    }

    private string previous_user_name = string.Empty;
    public string mPreviousUserName { get { return previous_user_name; } }
    private bool initialized = false;
    public bool mInitialized { get { return initialized; } }

	private List<WorldPoint> junctions;
	public List<WorldPoint> mJunctions { get { return junctions; } }

    private List<WorldPoint> world_points;
    private int number_of_points = 0;
    public List<WorldPoint> mWorldPoints { get { return world_points; } }
    public int mNumberOfWorldPoints { get { return number_of_points; } }

    private int number_of_curves = 0;
    private List<VectorLine> vector_curves;
    public int mNumberOfCurves { get { return number_of_curves; } }
    public List<VectorLine> mVectorCurves { get { return vector_curves; } }
    public Material mCurveMaterial { get; set; }
	private LINE_STYLE line_style = LINE_STYLE.LINE;
	public LINE_STYLE mLineStyle
	{
		get { return line_style; }
		set { line_style = value; }
	}

	private float line_width = 15.0f;
	public float mLineWidth
    {
		get { return line_width; }
		set { line_width = value; }
    }

    private int segments = 12;
    public int mSegments
    {
        get { return segments; }
        set { segments = value; }
    }

    private Joins weld_type = Joins.None;
    public Joins mWeldType
    {
        get { return weld_type; }
        set { weld_type = value; }
    }

    /// <summary>
    /// Filled once per loaded point and never cleared here, so a second load with the same
    /// WorldPoint instances would throw on Add.
    /// </summary>
    private Dictionary<WorldPoint, List<VectorLine>> point_to_lines = new Dictionary<WorldPoint, List<VectorLine>>();
    public Dictionary<WorldPoint, List<VectorLine>> mPointToLines { get { return point_to_lines; } }
    
    private Dictionary<VectorLine, WorldPoint[]> line_to_points = new Dictionary<VectorLine, WorldPoint[]>();
    public Dictionary<VectorLine, WorldPoint[]> mLineToPoints { get { return line_to_points; } }
    

    /// <summary>
	/// Initializes a new instance of the <see cref="CurveLoader"/> class.
	/// </summary>
	/// <param name="inXMLString">In XML string.</param>
    public CurveLoader(string inXMLString)
    {
        xml_string = inXMLString;
    }

    /// <summary>
    /// This first gets every necessary XML information from the string.
    /// Then iterating over the elements, it creates the world points and vector lines
    /// and finds the junctions.
    /// </summary>
    public bool LoadDataFromXML()
    {
        //Is there any XML string we can read?
        if (xml_string == null)
        {
            CustomLogger.LogToGame("No XML string specified to deserialize...", CustomLogger.LOGTYPE.ERROR);
            return false;
        }

        CustomLogger.LogToGame("Deserializing curves from xml...", CustomLogger.LOGTYPE.MESSAGE);
        //Create the XML Document to use
        XmlDocument temp_xml = new XmlDocument();
        // No resolver is set, so external entities and DTDs referenced by the text are not fetched
        // while loading.
        temp_xml.XmlResolver = null;

        //Load the XML from the string, it can throw exceptions also IO maybe?
        try
        {
            temp_xml.LoadXml(xml_string);
        }
        catch (Exception xml_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to parse XML: {0}", xml_exc.ToString()), CustomLogger.LOGTYPE.ERROR);
            return false;
        }

        //Now that we have completed loading the XML file, we look for our first child,
        //which is the Curve Container Element.
        XmlElement root_element;
        XmlNodeList point_node_list;
        XmlNodeList curve_node_list;
        try
        {
            root_element = temp_xml.DocumentElement;
            //Let's get the points & polylines element
            XmlElement point_element = (XmlElement)root_element.GetElementsByTagName(point_container_identifier)[0];
            XmlElement curve_element = (XmlElement)root_element.GetElementsByTagName(curve_container_identifier)[0];

            //Setup list to contain all vector lines after iterating over and over...
            point_node_list = point_element.GetElementsByTagName(point_identifier);
            number_of_points = point_node_list.Count;
            CustomLogger.LogToGame(string.Format("Found Points: {0}", point_node_list.Count), CustomLogger.LOGTYPE.MESSAGE);

            curve_node_list = curve_element.GetElementsByTagName(curve_identifier);
            number_of_curves = curve_node_list.Count;
            CustomLogger.LogToGame(string.Format("Found Curves: {0}", curve_node_list.Count), CustomLogger.LOGTYPE.MESSAGE);
        }
        catch (Exception xml_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to find required Curve elements: {0}", xml_exc.ToString()), CustomLogger.LOGTYPE.MESSAGE);
            return false;
        }

        //Let's get the Camera and create a new CameraPackage from its XML attributes.
        //This is wrapped in a try-catch block
        try
        {
            XmlElement camera_element = (XmlElement)root_element.GetElementsByTagName(cam_identifier)[0];
            // createCameraPackage logs its errors and throws them on, so a missing or unreadable
            // Camera element falls back to the defaults below.
            camera_settings = createCameraPackage(camera_element);
        }
        catch (Exception camera_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to load camera information from file, reverting to defaults: {0}", camera_exc), CustomLogger.LOGTYPE.MESSAGE);
            // Defaults are origin position, zero rotation, clipping planes 5 to 20000 and a field
            // of view of 95.
            camera_settings = new CameraPackage(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), new Vector2(5.0f, 20000.0f), 95.0f);
        }

        //Let's get the user info too
        try
        {
            XmlElement user_element = (XmlElement)root_element.GetElementsByTagName(user_identifier)[0];
            previous_user_name = user_element.GetAttributeNode(user_name_attr).Value;
        }
        catch (Exception user_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to load user information from file, {0}", user_exc), CustomLogger.LOGTYPE.MESSAGE);
            // "none" marks a drawing saved without a User element or name attribute.
            previous_user_name = "none";
        }

        // Points must be created before curves, because each curve looks its vertices up by number
        // in this list and in point_to_lines.
        world_points = new List<WorldPoint>(point_node_list.Count);
        for (int i = 0; i < number_of_points; i++)
        {
            WorldPoint temp_point = createWorldPoint((XmlElement)point_node_list[i]);
            // A point that failed to parse is null here; the curves need every point, so the load
            // fails as it does for other unreadable elements.
            if (temp_point == null)
                return false;
            world_points.Add(temp_point);
            // Add throws if the same WorldPoint is already a key.
            point_to_lines.Add(temp_point, new List<VectorLine>());
        }

        CustomLogger.LogToGame("Successfully Created all World Points", CustomLogger.LOGTYPE.MESSAGE);

        vector_curves = new List<VectorLine>(number_of_curves);
        for (int i = 0; i < number_of_curves; i++)
        {
            // The style is read per load, so changing mLineStyle only affects the next
            // LoadDataFromXML call.
            switch (mLineStyle)
            {
                case LINE_STYLE.LINE:
                    vector_curves.Add(createVectorLine((XmlElement)curve_node_list[i]));
                    break;
                case LINE_STYLE.SPLINE:
                    vector_curves.Add(createVectorSpline((XmlElement)curve_node_list[i]));
                    break;
            }
            
        }
        CustomLogger.LogToGame("Successfully Created all Vector Lines", CustomLogger.LOGTYPE.MESSAGE);

		// Junctions depend on both maps, so they are computed only after every curve has been
		// registered.
		junctions = GetJunctions();
		CustomLogger.LogToGame(string.Format("Found junctions: {0}", junctions.Count), CustomLogger.LOGTYPE.MESSAGE);

        // Set only after a full load; earlier failures leave it at its previous value.
        initialized = true;

		return true;
    }

    /// <summary>
    /// Creates the camera package.
    /// </summary>
    /// <returns>The camera package.</returns>
    /// <param name="inCameraElement">In camera element.</param>
    private CameraPackage createCameraPackage(XmlElement inCameraElement)
    {
        try
        {
            string camera_pos_attr = inCameraElement.GetAttributeNode(cam_pos_attr).Value;
            string[] pos_attr_split = camera_pos_attr.Split(',');
            // Numbers are read with the invariant culture, as CurveWriter writes them.
            Vector3 cam_position = new Vector3(Convert.ToSingle(pos_attr_split[0], CultureInfo.InvariantCulture), Convert.ToSingle(pos_attr_split[1], CultureInfo.InvariantCulture), Convert.ToSingle(pos_attr_split[2], CultureInfo.InvariantCulture));

            string camera_rot_attr = inCameraElement.GetAttributeNode(cam_rot_attr).Value;
            string[] rot_attr_split = camera_rot_attr.Split(',');
            Vector3 cam_rotation = new Vector3(Convert.ToSingle(rot_attr_split[0], CultureInfo.InvariantCulture), Convert.ToSingle(rot_attr_split[1], CultureInfo.InvariantCulture), Convert.ToSingle(rot_attr_split[2], CultureInfo.InvariantCulture));

            string camera_clipping_attr = inCameraElement.GetAttributeNode(cam_clip_attr).Value;
            string[] clip_attr_split = camera_clipping_attr.Split(',');
            Vector2 cam_clipping_planes = new Vector2(Convert.ToSingle(clip_attr_split[0], CultureInfo.InvariantCulture), Convert.ToSingle(clip_attr_split[1], CultureInfo.InvariantCulture));

            string camera_fov_attr = inCameraElement.GetAttributeNode(cam_fov_attr).Value;
            float cam_fov = Convert.ToSingle(camera_fov_attr, CultureInfo.InvariantCulture);

            return new CameraPackage(cam_position, cam_rotation, cam_clipping_planes, cam_fov);
        }
        catch (Exception xml_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to fetch camera information from xml: {0}", xml_exc), CustomLogger.LOGTYPE.ERROR);
            throw;
        }
    }

    /// <summary>
    /// Creates the world point from an xml
    /// </summary>
    /// <returns>The world point.</returns>
    /// <param name="inElement">In element.</param>
    private WorldPoint createWorldPoint(XmlElement inElement)
    {
        try
        {
            //Width attribute, single
            float point_width = Convert.ToSingle(inElement.GetAttributeNode(point_width_attr).Value, CultureInfo.InvariantCulture);
            //Number attribute, unsigned int
            uint point_number = Convert.ToUInt32(inElement.GetAttributeNode(point_number_attr).Value);
            //Position attribute, 3ple float
            string point_pos_attr = inElement.GetAttributeNode(point_position_attr).Value;
            string[] pos_attr_split = point_pos_attr.Split(',');
            Vector3 point_position = new Vector3(Convert.ToSingle(pos_attr_split[0], CultureInfo.InvariantCulture), Convert.ToSingle(pos_attr_split[1], CultureInfo.InvariantCulture), Convert.ToSingle(pos_attr_split[2], CultureInfo.InvariantCulture));
            //Color attribute, 3ple float
            string point_col_attr = inElement.GetAttributeNode(point_color_attr).Value;
            string[] col_attr_split = point_col_attr.Split(',');
            // Colour is three floats, so alpha takes Color's default of 1; values are expected in
            // 0 to 1.
            Color point_color = new Color(Convert.ToSingle(col_attr_split[0], CultureInfo.InvariantCulture), Convert.ToSingle(col_attr_split[1], CultureInfo.InvariantCulture), Convert.ToSingle(col_attr_split[2], CultureInfo.InvariantCulture));

            return new WorldPoint(point_position, point_color, point_width, point_number);
        }
        catch (Exception point_exc)
        {
            CustomLogger.LogToGame(string.Format("Unable to generate world point from Element: {0}", point_exc.ToString()), CustomLogger.LOGTYPE.ERROR);
            return null;
        } 
    }
    /// <summary>
	/// Creates the polyline.
	/// </summary>
	/// <returns>The polyline.</returns>
	/// <param name="inPolyLineElement">In poly line element.</param>
	private VectorLine createVectorLine(XmlElement inPolyLineElement)
    {
        XmlNodeList vertex_node_list = inPolyLineElement.GetElementsByTagName(vertex_identifier); //Get all vertices
        Vector3[] vertex_positions = new Vector3[vertex_node_list.Count]; //Setup list of actual Vector3 points
        // Each VectorLine gets one fewer colour and width than it has vertices, one per
        // segment; with 3 vertices, colours come from the first two points.
        Color[] lineColors = new Color[vertex_node_list.Count - 1];
        float[] line_widths = new float[vertex_node_list.Count - 1];
        WorldPoint[] world_point_list = new WorldPoint[vertex_node_list.Count];
        for (int i = 0; i < vertex_node_list.Count; i++)
        {
            XmlElement inner_element = (XmlElement)vertex_node_list[i];//Grab element
            string pntAttrTemp = inner_element.GetAttributeNode(vertex_point_attr).Value; //Into string
            int point_number = Convert.ToInt32(pntAttrTemp); //Into number of point
            // Vertices refer to points by their number attribute, not by list index; an unknown
            // number gives null and the next line throws.
            WorldPoint cur_point = world_points.Find(cp => cp.mNumber == point_number);
            world_point_list[i] = cur_point;
            vertex_positions[i] = cur_point.mPosition;
			if (i < vertex_node_list.Count - 1)
			{
				lineColors[i] = cur_point.mColor;
				line_widths[i] = cur_point.mWidth;
			}
		}
        string newLineName = string.Format("{0}{1}", curve_name_prefix, inPolyLineElement.GetAttributeNode(curve_number_attr).Value);
        // Random.value lies in 0 to 1, so the width varies randomly between 0 and line_width on
        // every load.
        VectorLine created_line = new VectorLine(newLineName, vertex_positions, mCurveMaterial, UnityEngine.Random.value * line_width, LineType.Continuous, weld_type);
        created_line.Draw3DAuto();

		created_line.SetColorsSmooth(lineColors);
		created_line.SetWidths(line_widths);

        created_line.continuousTexture = true;
        created_line.AddTangents();

        foreach (WorldPoint point in world_point_list)
        {
            // A point used twice in one line gets the line added twice to its list.
            point_to_lines[point].Add(created_line);
        }

        // Add throws if this exact line object is already a key.
        line_to_points.Add(created_line, world_point_list);

        return created_line;
    }

    /// <summary>
    /// Creates the spline from the associated Curve XMLElement
    /// </summary>
    /// <returns>The polyline.</returns>
    /// <param name="inElement">In element.</param>
    private VectorLine createVectorSpline(XmlElement inElement)
    {
        XmlNodeList vertex_node_list = inElement.GetElementsByTagName(vertex_identifier); //Get all vertices
        // The spline is sampled into segments + 1 points; with the default 12 that is 13
        // positions.
        Vector3[] vertex_positions = new Vector3[segments + 1]; //Setup list of actual Vector3 points
		string newLineName = string.Format("{0}{1}", curve_name_prefix, inElement.GetAttributeNode(curve_number_attr).Value);
        VectorLine created_curve = new VectorLine(newLineName, vertex_positions, Color.red, mCurveMaterial, UnityEngine.Random.Range(5.0f, line_width), LineType.Continuous, weld_type);
        Vector3[] point_positions = new Vector3[vertex_node_list.Count];
        Color[] seg_colors = new Color[segments];
        // Integer division, e.g. 12 segments over 5 vertices gives 2.
        int seg_per_vert = segments / vertex_node_list.Count;
        WorldPoint[] world_point_list = new WorldPoint[vertex_node_list.Count];
        for (int i = 0; i < vertex_node_list.Count; i++)
        {
            XmlElement inner_element = (XmlElement)vertex_node_list[i]; //Grab element
            string pntAttrTemp = inner_element.GetAttributeNode(vertex_point_attr).Value; //Into string
            int point_number = Convert.ToInt32(pntAttrTemp); //Into number of point
            WorldPoint cur_point = world_points.Find(cp => cp.mNumber == point_number);
            point_positions[i] = cur_point.mPosition;
            world_point_list[i] = cur_point;
        }

        for (int i = 0; i < segments; i++)
        {
            Color fst_color = world_point_list[0].mColor;
            Color snd_color = world_point_list[vertex_node_list.Count - 1].mColor;

            // With segments of 1 this divides by zero and perc becomes NaN or infinity.
            float perc = (i / (segments - 1.0f));

            // Colour fades linearly from the first to the last vertex; inner vertex colours are
            // ignored. With 12 segments, segment 6 gets about 0.55 of the way.
            seg_colors[i] = Color.Lerp(fst_color, snd_color, perc);
        }

        created_curve.SetColorsSmooth(seg_colors);
        created_curve.MakeSpline(point_positions, segments);
        created_curve.Draw3DAuto();

        foreach (WorldPoint point in world_point_list)
        {
            point_to_lines[point].Add(created_curve);
        }

        line_to_points.Add(created_curve, world_point_list);

        return created_curve;
    }

	/// <summary>
	/// Gets the junctions.
	/// </summary>
	/// <returns>The junctions.</returns>
	private List<WorldPoint> GetJunctions()
	{
		List<WorldPoint> returnVal = new List<WorldPoint>();

		foreach (KeyValuePair<WorldPoint, List<VectorLine>> pair in point_to_lines)
		{
			if (pair.Value.Count == 0)
			{
				returnVal.Add(pair.Key);
			}
		}

		foreach(KeyValuePair<VectorLine, WorldPoint[]> pair in line_to_points)
		{
			WorldPoint[] points = pair.Value;
			
			WorldPoint fst_point = points[0];
			WorldPoint scd_point = points[points.Length - 1];

			// Contains is a linear search, so this grows quadratically with the number of lines.
			if (!returnVal.Contains(fst_point))
			{
				returnVal.Add(fst_point);
			}
			if (!returnVal.Contains(scd_point))
			{
				returnVal.Add(scd_point);
			}
		}

		return returnVal;
	}
}
