using System;
using System.Net;
using System.Xml;
using System.Windows.Forms;
using MivaDex;

namespace MivaDex.Updater
{
    /// <summary>
    /// This class stores information needed to check for updates. Namely:
    /// -The progam name, which is what the update website uses to select a response
    /// -The version number of the application
    /// -The url of the update description file.
    /// </summary>
    class UpdateRequest
    {
        private Uri updateURL;
        private int majorRevision;
        private int minorRevision;
        private int patchRevision;
        private string applicationName;
        private string guid;

        /// <summary>The URL of the update http request</summary>
        public Uri UpdateURL
        {
            get { return updateURL; }
            set { updateURL = value; }
        }

        /// <summary>Major Version number of application requesting update</summary>
        public int MajorRevision
        {
            get { return majorRevision; }
            set { majorRevision = value; }
        }

        /// <summary>Minor version number of application requesting update</summary>
        public int MinorRevision
        {
            get { return minorRevision; }
            set { minorRevision = value; }
        }

        /// <summary>Patch version number of application requesting update</summary>
        public int PatchRevision
        {
            get { return patchRevision; }
            set { patchRevision = value; }
        }

        /// <summary>Name of application for database lookup</summary>
        public string ApplicationName
        {
            get { return applicationName; }
            set { applicationName = value; }
        }

        /// <summary>GUID of computer who connetc to update server</summary>
        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }

    /// <summary>
    /// This class stores information about an update. For all local purposes we only need the download URL, but the details and fullname
    /// are also shown in the PopUp notifcation which may be displayed to the user, if enabled.
    /// </summary>
    class UpdateResponse
    {
        private Uri downloadURL;
        private int majorRevision;
        private int minorRevision;
        private int patchRevision;
        private string detailsHTML;
        private Uri detailsURL;

        /// <summary>URL of update download. If no update required this is null</summary>
        public Uri DownloadUrl
        {
            get { return downloadURL; }
            set { downloadURL = value; }
        }
        /// <summary>Major version revision of download be it local or server.</summary>
        public int MajorRevision
        {
            get { return majorRevision; }
            set { majorRevision = value; }
        }

        /// <summary>Minor version revision of download be it local or server.</summary>
        public int MinorRevision
        {
            get { return minorRevision; }
            set { minorRevision = value; }
        }

        /// <summary>Patch version revision of download be it local or server.</summary>
        public int PatchRevision
        {
            get { return patchRevision; }
            set { patchRevision = value; }
        }

        /// <summary>Text description temp</summary>
        public string DetailsHTML
        {
            get { return detailsHTML; }
            set { detailsHTML = value; }
        }

        /// <summary>Internet location of details</summary>
        public Uri DetailsURL
        {
            get { return detailsURL; }
            set { detailsURL = value; }
        }
    }

    /// <summary>
    /// Version 3.0 Uses 3 revision versions. 
    /// </summary>
    public class Updater
    {
        private Uri proxyUri = null;
        /// <summary>
        /// Required if behind a proxy server and proxy authentication is required
        /// </summary>
        public Uri ProxyUri
        {
            get { return proxyUri; }
            set { proxyUri = value; }
        }

        /// <summary>
        /// Required if behind a proxy server and proxy authentication is required.
        /// It allows the user to choose a different to default proxy server.
        /// </summary>
        public string ProxyString
        {
            get
            {
                if (proxyUri == null)
                    return "";
                return proxyUri.AbsoluteUri;
            }
            set
            {
                proxyUri = new Uri(value);
            }
        }

        private int proxyPort = -1;
        /// <summary>
        /// Allows the user to choose a different to default proxy server TCP port.
        /// </summary>
        public int ProxyPort
        {
            get { return proxyPort; }
            set { proxyPort = value; }
        }

        private UpdateRequest updateRequest = new UpdateRequest();
        private UpdateResponse updateResponse = new UpdateResponse();

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a string of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <param name="minorRevision">Minor version of the application</param>
        /// <param name="patchRevision">Patch version of the application</param>
        public Updater(string applicationName, string updateURL, int majorRevision, int minorRevision, int patchRevision)
        {
            if (applicationName == null || updateURL == null || updateURL == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.MinorRevision = minorRevision;
            updateRequest.PatchRevision = patchRevision;
            updateRequest.UpdateURL = new Uri(updateURL);
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a string of the update response file. Note, this also needs to know the version of the application </param>
        /// <remarks>
        /// This constructor version is VERY bad because it assumes 0 major, 0 minor and 0 patch revision numbers! </remarks>
        public Updater(string applicationName, string updateURL)
        {
            if (applicationName == null || updateURL == null || updateURL == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.UpdateURL = new Uri(updateURL);
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a string of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <remarks>
        /// This constructor assumes 0 minor and 0 patch revision number! </remarks>
        public Updater(string applicationName, string updateURL, int majorRevision)
        {
            if (applicationName == null || updateURL == null || updateURL == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.UpdateURL = new Uri(updateURL);
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a string of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <param name="minorRevision">Minor version of the application</param>
        /// <remarks>
        /// This constructor assumes 0 patch revision number! </remarks>
        public Updater(string applicationName, string updateURL, int majorRevision, int minorRevision)
        {
            if (applicationName == null || updateURL == null || updateURL == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.MinorRevision = minorRevision;
            updateRequest.UpdateURL = new Uri(updateURL);
        }


        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a URI of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <param name="minorRevision">Minor version of the application</param>
        /// <param name="patchRevision">Patch version of the application</param>
        public Updater(string applicationName, Uri updateURL, int majorRevision, int minorRevision, int patchRevision)
        {
            if (applicationName == null || updateURL == null || updateURL.AbsoluteUri == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.MinorRevision = minorRevision;
            updateRequest.PatchRevision = patchRevision;
            updateRequest.UpdateURL = updateURL;
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a uri of the update response file. Note, this also needs to know the version of the application </param>
        /// <remarks>
        /// This constructor version is VERY bad because it assumes 0 major, 0 minor and 0 patch revision numbers! 
        /// </remarks>
        public Updater(string applicationName, Uri updateURL)
        {
            if (applicationName == null || updateURL == null || updateURL.AbsoluteUri == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.UpdateURL = updateURL;
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a uri of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <remarks>
        /// This constructor assumes 0 minor and 0 patch revision number! </remarks>
        public Updater(string applicationName, Uri updateURL, int majorRevision)
        {
            if (applicationName == null || updateURL == null || updateURL.AbsoluteUri == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.UpdateURL = updateURL;
        }

        /// <summary>
        /// Overloaded Contructor, stores relevant information of local application requesting update
        /// </summary>
        /// <param name="applicationName">The name associated with the application on the update server</param>
        /// <param name="updateURL">The URL as a uri of the update response file. Note, this also needs to know the version of the application </param>
        /// <param name="majorRevision">Major version of the application</param>
        /// <param name="minorRevision">Minor version of the application</param>
        /// <remarks>
        /// This constructor assumes a patch revision number of 0!</remarks>
        public Updater(string applicationName, Uri updateURL, int majorRevision, int minorRevision)
        {
            if (applicationName == null || updateURL == null || updateURL.AbsoluteUri == "")
            {
                throw new ArgumentException("Null argument exception.");
            }

            updateRequest.ApplicationName = applicationName;
            updateRequest.MajorRevision = majorRevision;
            updateRequest.MinorRevision = minorRevision;
            updateRequest.UpdateURL = updateURL;
        }

        /// <summary>
        /// Sets the guid. This is made seperate to avoid breaking older programs.
        /// </summary>
        /// <param name="guid">A string representation of a GUID</param>
        public void SetGuid(string guid)
        {
            updateRequest.Guid = guid;
        }

        /// <summary>
        /// This method connects to the update server via a http request and gets an XML formatted response.
        /// This might throw an exception for any number of reasons.
        /// </summary>
        /// <returns>True if it succeeded</returns>
        public bool CheckUpdateSimple()
        {
            try
            {   
                //XML document to hold response
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                //Http web request
                WebRequest httpRequest = WebRequest.Create(updateRequest.UpdateURL);
                ((HttpWebRequest)httpRequest).UserAgent = "Selnoto.com Updater";

                if (proxyUri != null && proxyPort != -1)
                {
                    httpRequest.Proxy = new WebProxy(proxyUri.Host, proxyPort);
                }

                WebResponse response = httpRequest.GetResponse();
                using (response)
                {
                    xDoc.Load(response.GetResponseStream());
                }

                ParseUpdateResponse(xDoc);
            }
            catch (UriFormatException formatException)
            {
                throw new XmlException("URL format exception in XML Document: " + formatException.Message);
            }
            return true;
        }

        /// <summary>
        /// This method connects to the update server via a http post and gets an XML formatted response,
        /// using the updateRequest info. This might throw an exception for any number of reasons.
        /// </summary>
        /// <returns>True if it succeeded</returns>
        public bool CheckUpdatePost()
        {
            try
            {
                //New HTTP Post
                wwwUtils.wwwPost httpPost = new wwwUtils.wwwPost("Selnoto.com Updater");

                //Add vars to POST
                wwwUtils.wwwPostVars item = new wwwUtils.wwwPostVars();
                item.type = wwwUtils.wwwVarType.Field;
                item.name = "application_name";
                item.value = updateRequest.ApplicationName;
                httpPost.wwwVars.Add(item);

                //Add vars to POST
                item = new wwwUtils.wwwPostVars();
                item.type = wwwUtils.wwwVarType.Field;
                item.name = "guid";
                item.value = updateRequest.Guid;
                httpPost.wwwVars.Add(item);

                //Response
                WebResponse response = httpPost.getPostResponse(updateRequest.UpdateURL.AbsoluteUri, proxyUri == null ? null : proxyUri.Host, proxyPort);

                //New XMLDocument from HTTP response
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.XmlResolver = null;
                using (response)
                {
                    xDoc.Load(response.GetResponseStream());
                }

                //Parse
                ParseUpdateResponse(xDoc);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method checks for a valid update using the updateRequest and updateResponse. 
        /// CheckUpdate is a required method to be called before this will return valid response.
        /// </summary>
        /// <returns>returns true if an update is required.</returns>
        public bool ValidateUpdate()
        {
            if (updateResponse.DetailsHTML == "No update")
            {
                ///No update available.
                return false;
            }
            if (updateRequest.MajorRevision < updateResponse.MajorRevision)
            {
                ///newer version up on server
                return true;
            }
            if ((updateRequest.MajorRevision == updateResponse.MajorRevision) && (updateRequest.MinorRevision < updateResponse.MinorRevision))
            {
                ///newer version up on server
                return true;
            }
            if ((updateRequest.MajorRevision == updateResponse.MajorRevision) && (updateRequest.MinorRevision == updateResponse.MinorRevision) && (updateRequest.PatchRevision < updateResponse.PatchRevision))
            {
                ///newer version up on server
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method opens an UpdatePopup window with a description of the update from the server and Yes and No
        /// buttons(DialogResult). This is a default display and relies on html parsing. On error, exception is thrown
        /// and caller should call DisplayUpdateText instead.
        /// </summary>
        /// <returns>True if user clicked Yes, false otherwise.</returns>
        public bool DisplayUpdatePopUp()
        {
            try
            {
                UpdatePopup detailsMessageBox = new UpdatePopup();
                detailsMessageBox.detailsUpdate = updateResponse.DetailsHTML;
                detailsMessageBox.updateDetailsBrowser.DocumentText = updateResponse.DetailsHTML;
                detailsMessageBox.detailsURL = updateResponse.DetailsURL;
                detailsMessageBox.Text = updateRequest.ApplicationName + " Update Notice";
                //Put window to front
                detailsMessageBox.TopMost = true;
                detailsMessageBox.ShowDialog();
                //We are only interested in cancel/yes/ignore
                if (detailsMessageBox.DialogResult == DialogResult.Cancel)
                {
                    detailsMessageBox.Dispose();
                    return false;
                }
                else if (detailsMessageBox.DialogResult == DialogResult.OK)
                {
                    detailsMessageBox.Dispose();
                    return true;
                }
                detailsMessageBox.Dispose();
                //ignore
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception(@"Error in Popup Message. Ensure ApartmentState is set to STA for multi-threaded applications: " + ex.Message);
            }
        }

        /// <summary>
        /// This method returns the body of the DetailsHTML. This is typically an HTML formatted page from the server detailing
        /// the update appropriately.
        /// </summary>
        /// <returns>returns a string method containing the DetailsHTML parameter from the resposne.</returns>
        public string DisplayUpdateText()
        {
            return updateResponse.DetailsHTML;
        }

        /// <summary>
        /// This method fills the updateResponse var using the given XML file. It assumes that the XMLdocument is all set.
        /// The caller should generate this file and ensure it is right!
        /// </summary>
        /// <param name="xDoc"></param>
        /// <exception cref="XmlException">A document error exists in XML document retreived from update server</exception>
        public void ParseUpdateResponse(XmlDocument xDoc)
        {
            try
            {
                //Veify Responding to correct Application
                XmlNodeList nodes = xDoc.GetElementsByTagName("Application");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                if (nodes[0].InnerText != updateRequest.ApplicationName)
                {
                    throw new InvalidProgramException("XML Update description not for this Application");
                }

                //MajorRevision
                nodes = xDoc.GetElementsByTagName("VersionMajor");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.MajorRevision = Int16.Parse(nodes[0].InnerText);

                //MinorRevision
                nodes = xDoc.GetElementsByTagName("VersionMinor");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.MinorRevision = Int16.Parse(nodes[0].InnerText);

                //PatchRevision
                nodes = xDoc.GetElementsByTagName("VersionPatch");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.PatchRevision = Int16.Parse(nodes[0].InnerText);

                //Description	
                nodes = xDoc.GetElementsByTagName("Description");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.DetailsHTML = nodes[0].InnerXml;

                //DownloadURL	
                nodes = xDoc.GetElementsByTagName("DownloadURL");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.DownloadUrl = new Uri(nodes[0].InnerText);

                //DetailsURL
                nodes = xDoc.GetElementsByTagName("DetailsURL");
                if (nodes.Count != 1)
                {
                    throw new XmlException("XML document format Exception.");
                }
                updateResponse.DetailsURL = new Uri(nodes[0].InnerText);
            }
            catch (XmlException ex)
            {
                throw new XmlException("XML Document format exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the download URL from the update response, which can be used to invoke an update program.
        /// </summary>
        /// <returns>Returns the URL as a string from the update response.</returns>
        public string GetUpdate()
        {
            return updateResponse.DownloadUrl.AbsoluteUri;
        }
    }
}
