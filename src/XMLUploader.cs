using UnityEngine;

using System; 
using System.IO;
using System.Xml; 

using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Collections.Generic;

public class XMLUploader
{
    /**********************************\
    * Date Pattern that we use; must be unlikely to appear in names anywhere
    \**********************************/
    public static string datePatt_date = "yyMMdd";
    /// <summary>
    /// Two digit years make ordering valid only within one century.
    /// </summary>
    public static string datePatt_time = "HHmmss";

    static int smUploadWaitInSeconds = 10;

    static string smPHPScript = @"http://www.levels.example/test/upload.php";
    static string smXMLPathPrefix = @"http://www.levels.example/xml/";

    private List<string> directories = new List<string>();

    /**********************************\
    * State Info
    \**********************************/
    public string mUserName = string.Empty;
    private string log = string.Empty;
    public string mLog
    {
        get { return log; }
    }

    /**********************************\
    * Read from XML File
    \**********************************/
    String xml_path; 
    XmlDocument mXmlDocument = null;

    /**********************************\
    * Parse data
    \**********************************/
    public bool mFileUploaded = false;

    /**********************************\
    * Default Constructor
    \**********************************/
    public XMLUploader(string inName, XmlDocument inDocument)
    {
        mUserName = inName;
        mXmlDocument = inDocument;
    }

    public bool UploadLevelCR()
    {
        CustomLogger.LogToGame("Commencing Upload!", CustomLogger.LOGTYPE.MESSAGE);
        byte[] levelData = System.Text.Encoding.UTF8.GetBytes(mXmlDocument.OuterXml);

        string fileName = GetXmlFileName(mUserName);
        CustomLogger.LogToGame("xml file name is: " + fileName, CustomLogger.LOGTYPE.MESSAGE);
        /**********************************\
        * the PHP script expects a multiparform
        * send as parameters
        * - action	value 'level upload'
        * - file	value 'file'
        * - file	value [file contents]
        \**********************************/
        WWWForm form = new WWWForm();
        form.AddField("action", "level upload");
        form.AddField("file", "file");
        form.AddBinaryData("file", levelData, fileName, "text/xml");

        // provide form as postdata
        WWW upload = new WWW(smPHPScript, form);

        // wait till we are done uploading
        DateTime wait_time = DateTime.Now.AddSeconds(smUploadWaitInSeconds);
        // Blocks the calling thread; Unity's WWW may not advance while the main thread spins, so
        // this can end by timeout.
        while (!upload.isDone)
        {
            if (DateTime.Now > wait_time)
            {
                log += "Upload operation timed out!";
                return false;
            }
        }

        if (upload.error != null)
        {
            log += upload.error;
            return false;
        }

        return true;
    } //end function upload level

    private static string GetXmlFileName(string inName)
    {
        // UTC keeps timestamps ordered the same for uploads from different time zones.
        DateTime cur_time = DateTime.Now.ToUniversalTime();
        // The invariant culture's calendar, as sortDates reads it back.
        string date_string = cur_time.ToString(datePatt_date, CultureInfo.InvariantCulture);
        string time_string = cur_time.ToString(datePatt_time, CultureInfo.InvariantCulture);

        string timestamp = date_string + "-" + time_string;
        // Spaces become underscores and any character outside ASCII letters, digits, '_', '.' and
        // '-' is dropped, so the name survives the upload's header, the server's file name and the
        // download's URL; a name containing "__" still splits at the first one.
        string sanitized_name = inName.Replace(" ", "_");
        sanitized_name = Regex.Replace(sanitized_name, "[^A-Za-z0-9_.-]", string.Empty);
        return string.Format("{0}__{1}.xml", timestamp, sanitized_name);
    }
}//end class
