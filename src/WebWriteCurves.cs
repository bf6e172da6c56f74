/*
 * Uploads a minimal XML level through a PHP form post, then reads it back to check that it
 * arrived. StartUpload launches the UploadLevel coroutine, which builds the payload and a random
 * name, posts to WebAddress + "upload.php", waits, downloads WebAddress + name and prints whether
 * the result holds a level element.
 */
using UnityEngine;

using System.IO;
using System.Xml;

using System.Collections;
using System.Text;

using System.Collections.Generic;

public class WebWriteCurves : MonoBehaviour 
{
	/// <summary>
	/// Prefixed directly to "upload.php" and to the file name, so it needs its trailing slash.
	/// </summary>
	public string WebAddress;
	
	//do not transmit anything on start, wait for call:
	
	void StartUpload()
	{
		// The string form of StartCoroutine finds UploadLevel by name.
		StartCoroutine("UploadLevel");
	}
	//////////////////////
	
	IEnumerator UploadLevel() 
	{
		XmlDocument map = new XmlDocument(); 
	 	map.LoadXml("<level></level>");
		byte[] levelData = Encoding.UTF8.GetBytes(map.OuterXml);                                                
					
		// GetRandomFileName returns eight characters plus a three-character extension, so the
		// first six taken here are letters or digits.
		string fileName = Path.GetRandomFileName();
		fileName = fileName.Substring(0,6);
		fileName = fileName.ToUpper();
		fileName += ".xml"; //not .txt 
					
	 	// add files for uploading as form data        
		WWWForm form = new WWWForm();
		print("form created ");          
		form.AddField("action", "level upload"); 
		form.AddField("file", "file"); 
		form.AddBinaryData ("file", levelData, fileName, "text/xml"); 
		print("binary data added ");
		WWW w = new WWW(WebAddress + "upload.php", form)	; 
		print("www created");
		yield return w;
		
		print("after yield w");
		
		if (w.error != null) { 
	    	print("error");
	    	print(w.error);
	    } else  
	        if (w.uploadProgress == 1 && w.isDone)
	        {
	        	// Gives the server five seconds before the file is fetched back.
	        	yield return new WaitForSeconds(5f);
			        
		        WWW w_download = new WWW(WebAddress + fileName); 
		        yield return w_download; 
		                                        
		        if (w_download.error != null) { 
		            print("error 2");
		            print(w_download.error);
		        } //end if error
		        else 
		        if (w_download.text != null && w_download.text != string.Empty)
		        {
		            // Both tags must appear for the download to count as a valid level.
		            if (w_download.text.Contains("<level>") && w_download.text.Contains("</level>"))
		            {
		            	print("Level File " + fileName + " Contents are: \n\n" + w_download.text);
		            	print("Finished Uploading Level " + fileName);
		        	}
		            else print("Level File " + fileName + " is Invalid");
		        }
		        else print("Level File " + fileName + " is Empty");
		}
		
	}//end upload level
	
	void OnGUI()
	{ 
	}
}//end class
