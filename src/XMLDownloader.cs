using UnityEngine;

using System; 
using System.IO;

using System.Net; 


using System.Collections.Generic;

using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

public class XMLDownloader
{
    /**********************************\
    * Webdir to download xml files from
    \**********************************/
    static string smXmlWebDir = @"http://levels.example/xml/";
    /// <summary>
    /// The listing is read from this FTP folder, but files are fetched over HTTP from smXmlWebDir,
    /// so both must name the same folder.
    /// </summary>
    static string smFTPWebDir = @"ftp://ftp.levels.example/public_html/xml/";
    /// <summary>
    /// Deadline for the download wait in DownloadData.
    /// </summary>
    static int smTimeOutSeconds = 15;

    /**********************************\
    * Retrieve the last downloaded xml file
    \**********************************/
    public string mXMLAsText { get; private set; }

    /**********************************\
    * Log
    \**********************************/
    private string log = string.Empty;
    public string Log
    {
        get { return log; }
    }

    public bool DownloadData()
    {
        /**********************************\
        * Step 1: find the correct xml file to download
        \**********************************/
        string file_to_download = string.Empty;
        // Any exception from the FTP listing, whether from the request, the login or reading, ends
        // the attempt with false.
        try
        {
            file_to_download = RetrieveFileToDownload();
        }
        catch (Exception ex)
        {
            log += string.Format("Unable to retrieve filename for download: {0}", ex);
            return false;
        }

        // Empty means that no listed .xml name carried a parseable timestamp.
        if (file_to_download == string.Empty)
        {
            log += "No suitable description found on server...";
            return false;
        }

        /**********************************\
        * Step 2: download the selected file
        \**********************************/
        Debug.Log(string.Format("Downloading file: {0}", file_to_download));
        WWW download_handle = new WWW(file_to_download);
        // Polls isDone in a tight loop on the calling thread until the download finishes or the
        // deadline passes.
        DateTime wait_time = DateTime.Now.AddSeconds(smTimeOutSeconds);
        while (!download_handle.isDone)
        {
            if (DateTime.Now > wait_time)
            {
                log += "Download operation timed out, unable to fetch game data!";
                return false;
            }
        }

        if (download_handle.error != null)
        {
            log += download_handle.error;
            return false;
        }

        // Keeps the text until the next successful download replaces it.
        mXMLAsText = download_handle.text;
        return true;
    }



    /// <summary>
    /// Searches the latest upload published on the FTP server
    /// </summary>
    private string RetrieveFileToDownload()
    {
         /**********************************\
        * Step 1: establish a connected to the ftp file server and retrieve the file list
        \**********************************/
        FtpWebRequest ftp_request;
        ftp_request = (FtpWebRequest)WebRequest.Create(smFTPWebDir);
        ftp_request.Credentials = new NetworkCredential("FTP_USER", "FTP_PASSWORD");
        ftp_request.Method = WebRequestMethods.Ftp.ListDirectory;

        FtpWebResponse ftp_response = (FtpWebResponse)ftp_request.GetResponse();

        StreamReader sr = new StreamReader(ftp_response.GetResponseStream());
        string line;

        /**********************************\
        * grab related .xml files
        \**********************************/
        var relatedFileList = new List<string>();
        // ListDirectory yields one name per line, and the case-insensitive pattern keeps those
        // ending in .xml.
        while ((line = sr.ReadLine()) != null)
        {
            // Use a regular expression to match any line containing a .xml file
            var match = Regex.Match(line, @".*\.xml$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                relatedFileList.Add(line);
            }
        }
        sr.Close();

        /**********************************\
        * look if we have to sort them
        \**********************************/
        string fileToDownload = sortDates(relatedFileList);
        if (fileToDownload == string.Empty)
        {
            return string.Empty;
        }

        return string.Format("{0}{1}", smXmlWebDir, fileToDownload);
    }

    /**
     * http://stackoverflow.com/questions/8172286/how-to-sort-multiple-string-formatted-dates-in-c-sharp
     * sort files (ordered by date)
     */
    public string sortDates(List<string> fileList)
    {
        // Keyed by ticks, so entries sort oldest to newest; two names with the same second
        // collapse to the one later in the list.
        SortedDictionary<long, string> dateSorted = new SortedDictionary<long, string>();

        for (int i = 0; i < fileList.Count; i++)
        {
            string file = fileList[i];
            // Names without the "__" separator carry no timestamp and are skipped.
            if (!file.Contains("__"))
            {
                continue;
            }
            // Parse the date out into a DateTime object
            DateTime d;
            try
            {
                // Only the part before the first "__" is parsed, as the date pattern, a dash and
                // the time pattern, in the invariant culture.
                string[] splitted = file.Split(new string[] { "__" }, StringSplitOptions.None);
                d = DateTime.ParseExact(splitted[0],
                                        XMLUploader.datePatt_date + "-" + XMLUploader.datePatt_time, //"yyMMdd-HHmmss",
                                        CultureInfo.InvariantCulture.DateTimeFormat);
            }
            catch (Exception)
            {
                // A name whose prefix fails to parse is logged and skipped without ending the
                // whole search.
                CustomLogger.LogToGame(string.Format("Unable to extract timestamp out of file: {0}", file), CustomLogger.LOGTYPE.MESSAGE);
                continue;
            }

            // Store the filename with its parsed DateTime
            dateSorted[d.Ticks] = file;
        }

        if(dateSorted.Values.Count == 0)
        {
            return string.Empty;
        }

        // The last value holds the largest tick count, the newest upload.
        return dateSorted.Values.Last();
    }

}//end class
