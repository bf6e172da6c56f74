using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

using Vectrosity;

public class CurveWriter
{
    public CurveWriter(){}

    /// <summary>
    /// Tags that identify the information contained within
    /// </summary>
    private static string point_container_identifier = "Points";
    private static string point_identifier = "Point";

    private static string object_identifier = "CurveObject";

    private static string curve_container_identifier = "PolyLines";
    private static string curve_identifier = "PolyLine";
    private static string vertex_identifier = "Vertex";

    private static string user_identifier = "User";
    private static string cam_identifier = "Camera";
    //Attributes for the points
    private static string point_width_attr = "width";
    private static string point_number_attr = "number";
    private static string point_position_attr = "position";
    private static string point_color_attr = "color";
    //Attributes for the Curves
    private static string curve_number_attr = "number";
    //Attributes for the vertices
    private static string vertex_number_attr = "number";
    private static string vertex_point_attr = "point";
    //Attributes for the user
    private static string user_name_attr = "name";
    private static string user_mail_attr = "mail";
    //Attributes for the camera
    private static string cam_pos_attr = "position";
    private static string cam_rot_attr = "rotation";
    private static string cam_clip_attr = "clipping";
    private static string cam_fov_attr = "fov";

    //Identifier for polylines
    private static string curve_name_prefix = "curve_";

    private string xml_string;
    /// <summary>
    /// Gets the xml string of curves.
    /// </summary>
    public string mXMLAsString { get { return xml_string; } }
    /// <summary>
    /// Gets the first instance of the XMLDocument too.
    /// </summary>
    public XmlDocument mXML { get; private set; }

	/// <summary>
	/// Creates the XML from curves.
	/// </summary>
	/// <returns><c>true</c>, if XM lfrom curves was created, <c>false</c> otherwise.</returns>
	/// <param name="inName">In name.</param>
	/// <param name="inMail">In mail.</param>
	/// <param name="inCameraData">In camera data.</param>
	/// <param name="inStoreLoc">In store location.</param>
	public bool CreateXMLFromCurves(string inName, string inMail, CameraPackage inCameraData, string inStoreLoc)
	{
		//First we check for existing/non-existing UN and MAIL
		if (inName == string.Empty)
		{
            CustomLogger.LogToGame("No Name specified for XML creation...", CustomLogger.LOGTYPE.EXCEPTION);
			return false;
		}
		if (inMail == string.Empty || !inMail.Contains("@"))
		{
            CustomLogger.LogToGame("No mail specified for XML creation...", CustomLogger.LOGTYPE.EXCEPTION);
			return false;
		}

        //First we create the Document we are going to save it all into
        XmlDocument root_document = new XmlDocument();

        //We create the declaration of the XML file, this is the first line in the file
        AddDeclaration(ref root_document);

        //Now we create all other elements that will be parent to any elements following.
        XmlElement top_level_node = root_document.CreateElement(object_identifier);
        XmlElement point_container = root_document.CreateElement(point_container_identifier);
        XmlElement curve_container = root_document.CreateElement(curve_container_identifier);
        XmlElement user_element = root_document.CreateElement(user_identifier);
        XmlElement camera_element = root_document.CreateElement(cam_identifier);

        //Filling the additional elements
        AddUserInfo(ref user_element, ref root_document, inName, inMail);
        AddCamInfo(ref camera_element, ref root_document, inCameraData);

        //Filling the elements with the points and polylines
        AddPoints(ref point_container, ref root_document);
        AddPolyLines(ref curve_container, ref root_document);

        //Appending all to the final parent node
        top_level_node.AppendChild(user_element);
        top_level_node.AppendChild(camera_element);
        top_level_node.AppendChild(point_container);
        top_level_node.AppendChild(curve_container);
        root_document.AppendChild(top_level_node);

        //Storing all in the appropriate variables and saving to disk if specified
        xml_string = root_document.OuterXml;
        mXML = root_document;

        // An empty path skips saving; a null path is not caught by this test and reaches Save.
        if (inStoreLoc != string.Empty)
        {
            root_document.Save(inStoreLoc);
        }
        return true;
	}


    /// <summary>
    /// Creates the document's declaration.
    /// </summary>
    /// <param name="ioDocument">Io document.</param>
    private void AddDeclaration(ref XmlDocument ioDocument)
	{
		// UTF-8, as XMLUploader sends it, keeps characters outside ASCII in names and mails.
		XmlDeclaration xml_declaration = ioDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
		ioDocument.AppendChild(xml_declaration);
	}

	private void AddPoints(ref XmlElement inPointsElement, ref XmlDocument inDocument)
	{
		foreach(WorldPoint point in GlobalGameState.Instance.mWorldPoints)
		{
			XmlElement point_element = inDocument.CreateElement(point_identifier);

			XmlAttribute color = inDocument.CreateAttribute(point_color_attr);
			// Writes ", " separators; the loader splits on ',' and Convert.ToSingle accepts the
			// leading space. Numbers use the invariant culture, as the loader reads them.
			color.Value = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", point.mColor.r, point.mColor.g, point.mColor.b);

            XmlAttribute width = inDocument.CreateAttribute(point_width_attr);
			width.Value = point.mWidth.ToString(CultureInfo.InvariantCulture);

            XmlAttribute number = inDocument.CreateAttribute(point_number_attr);
            number.Value = point.mNumber.ToString();

            XmlAttribute position = inDocument.CreateAttribute(point_position_attr);
            position.Value = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", point.mPosition.x, point.mPosition.y, point.mPosition.z);

            point_element.Attributes.Append(color);
            point_element.Attributes.Append(width);
            point_element.Attributes.Append(number);
            point_element.Attributes.Append(position);

            inPointsElement.AppendChild(point_element);
		}
	}

	/// <summary>
	/// Adds the poly lines.
	/// </summary>
	/// <param name="inLineElement">In line element.</param>
	/// <param name="inDocument">In document.</param>
	private void AddPolyLines(ref XmlElement inLineElement, ref XmlDocument inDocument)
	{
		int curve_nr = 0;

        CustomLogger.LogToGame(string.Format("Curves To Save: {0}", GlobalGameState.Instance.mLineToPoints.Count), CustomLogger.LOGTYPE.MESSAGE);

		foreach(KeyValuePair<VectorLine, WorldPoint[]> pair in GlobalGameState.Instance.mLineToPoints)
		{
			XmlElement polyline_element = inDocument.CreateElement(curve_identifier);

			//Attributes attached to this object
            XmlAttribute polyline_number_attr = inDocument.CreateAttribute(curve_number_attr);
            // Curves are renumbered from 0 in dictionary order, so saved numbers need not match
            // the loaded ones.
            polyline_number_attr.Value = curve_nr.ToString();
            polyline_element.Attributes.Append(polyline_number_attr);

            int vertex_nr = 0;

			foreach(WorldPoint point in pair.Value)
			{
                XmlElement vertex_element = inDocument.CreateElement(vertex_identifier);

                XmlAttribute vertex_number = inDocument.CreateAttribute(vertex_number_attr);
                vertex_number.Value = vertex_nr.ToString();

                XmlAttribute vertex_attribute = inDocument.CreateAttribute(vertex_point_attr);
                // Vertices store the point number, matching the loader's lookup by mNumber.
                vertex_attribute.Value = point.mNumber.ToString();

                vertex_element.Attributes.Append(vertex_number);
                vertex_element.Attributes.Append(vertex_attribute);

                polyline_element.AppendChild(vertex_element);
                vertex_nr++;
			}
			inLineElement.AppendChild(polyline_element);
			curve_nr++;
		}
	}

    /// <summary>
    /// Adds information about the user
    /// </summary>
    /// <param name="inUserElement"></param>
    /// <param name="inDocument"></param>
    /// <param name="inName"></param>
    /// <param name="inMail"></param>
    private void AddUserInfo(ref XmlElement inUserElement, ref XmlDocument inDocument, string inName, string inMail)
    {
        XmlAttribute user_name_element = inDocument.CreateAttribute(user_name_attr);
        user_name_element.Value = inName;

        XmlAttribute user_mail_element = inDocument.CreateAttribute(user_mail_attr);
        user_mail_element.Value = inMail;

        inUserElement.Attributes.Append(user_name_element);
        inUserElement.Attributes.Append(user_mail_element);
    }

    /// <summary>
    /// Add information about the camera used.
    /// </summary>
    /// <param name="inCamElement"></param>
    /// <param name="inDocument"></param>
    /// <param name="inCameraPackage"></param>
    private void AddCamInfo(ref XmlElement inCamElement, ref XmlDocument inDocument, CameraPackage inCameraPackage)
    {
        XmlAttribute cam_position = inDocument.CreateAttribute(cam_pos_attr);
        cam_position.Value = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", inCameraPackage.mPosition.x, inCameraPackage.mPosition.y, inCameraPackage.mPosition.z);

        XmlAttribute cam_rotation = inDocument.CreateAttribute(cam_rot_attr);
        cam_rotation.Value = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", inCameraPackage.mRotation.x, inCameraPackage.mRotation.y, inCameraPackage.mRotation.z);

        XmlAttribute cam_clipping = inDocument.CreateAttribute(cam_clip_attr);
        cam_clipping.Value = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", inCameraPackage.mClippingPlanes.x, inCameraPackage.mClippingPlanes.y);

        XmlAttribute cam_fov = inDocument.CreateAttribute(cam_fov_attr);
        cam_fov.Value = inCameraPackage.mFieldOfView.ToString(CultureInfo.InvariantCulture);

        inCamElement.Attributes.Append(cam_position);
        inCamElement.Attributes.Append(cam_rotation);
        inCamElement.Attributes.Append(cam_clipping);
        inCamElement.Attributes.Append(cam_fov);
    }
}
