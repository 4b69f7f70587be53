using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

using System.Drawing.Imaging;

namespace MivaDex.wwwUtils {
	/// <summary>
	/// One form part; name and value are used for fields, while name, fileName and image are used
	/// for files.
	/// </summary>
	public class wwwPostVars {
		public string name;
        public string fileName;
		public string value;
        public wwwVarType type;
        public Image image;
	}

	/// <summary>
	/// Builds a multipart body from wwwVars in list order and posts it, with an optional proxy and
	/// cookies passed along.
	/// </summary>
	public class wwwPost {
		/// <summary>
		/// Each part begins with this string as written, and the body ends with it plus "--".
		/// </summary>
		public string contentBoundary = "--AaB03x";
		protected string agentString = "";

        public static string API_ERROR = "WWWError";
        public static string API_SUCCESS = "WWWSuccess";

		public List<wwwPostVars> wwwVars = new List<wwwPostVars>();

		/////
		//Constructors
		public wwwPost(string userAgentString, string directory, 
			string filename, int logLevel) {
            agentString = userAgentString;
		}

		public wwwPost(string userAgentString) {
            agentString = userAgentString;
		}

		public wwwPost() {
            agentString = "Selnoto.com wwwUtils";
		}

		//Functions that do stuff..
		public WebResponse getPostResponse(string url) {
			CookieCollection cookies = new CookieCollection();
			return getPostResponse(url, null, -1, null, out cookies);
		}

		public WebResponse getPostResponse(string url, string proxyUrl, int proxyPort) {
			CookieCollection cookies = new CookieCollection();
			return getPostResponse(url, proxyUrl, proxyPort, null, out cookies);
		}

		public WebResponse getPostResponse(string url, CookieCollection cookieSource, out CookieCollection cookies) {
			return getPostResponse(url, null, -1, cookieSource, out cookies);
		}

		//all go through here..
		public WebResponse getPostResponse(string url, string proxyUrl, int proxyPort, 
			CookieCollection cookieSource, out CookieCollection cookies) {
			// The returned collection holds cookieSource's cookies, each replaced by the response's
			// cookie of the same name, domain and path, plus the response's other cookies.
			HttpWebRequest hwRequest = (HttpWebRequest) WebRequest.Create(url);
		
			cookies = new CookieCollection();

			// The proxy is used only when both a proxy address and a port other than -1 are given.
			if (proxyUrl != null && proxyPort != -1) {
				hwRequest.Proxy = new WebProxy(proxyUrl, proxyPort);
			}

			// A container is always set so the response cookies get collected, even with no
			// cookieSource.
			hwRequest.CookieContainer = new CookieContainer();
			if (cookieSource != null) {
				hwRequest.CookieContainer.Add(cookieSource);
				cookies.Add(cookieSource);
			}

			HttpWebResponse response;

			hwRequest.AllowWriteStreamBuffering = true;
			hwRequest.Method = "POST";
			hwRequest.ContentType = "multipart/form-data; boundary=AaB03x";

			hwRequest.UserAgent = agentString;

			// The whole body is built in memory first so ContentLength can be set before sending.
			MemoryStream memStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memStream);

			// now write the HTTP POST headers and the form data content
			// sent from the browser to a series of byte arrays so that we 
			// know exact how many bytes in length our POST content is going to be

			foreach (wwwPostVars item in wwwVars) {
				// write the boundary string to the request stream
				writer.Write(Encoding.UTF8.GetBytes(contentBoundary));
				writer.Write(Encoding.UTF8.GetBytes("\r\n"));

				// if the type is 'file' then we need to attach the
				// bytes of the file posted to the server

				if (item.type == wwwVarType.File) {
					// Every picture is re-encoded as JPEG whatever its source format, to match the
					// Content-Type written below.
					MemoryStream imageData = new MemoryStream();
					try {
						// save the image
						item.image.Save(imageData, ImageFormat.Jpeg);
						byte[] bytes = imageData.ToArray();

						// write the content disposition
						writer.Write(Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"" + item.name + "\"; filename=\"" + item.fileName + "\"\r\n"));

						// send the content type of the file (we're assuming jpeg)
						writer.Write(Encoding.UTF8.GetBytes("Content-Type: image/jpeg\r\n"));

						// tell it we're sending plain binary image data
						writer.Write(Encoding.UTF8.GetBytes("Content-Transfer-Encoding: binary\r\n\r\n"));

						writer.Write(bytes);
						writer.Write(Encoding.UTF8.GetBytes("\r\n"));

						// clean up the memory stream
					} finally {
						if (imageData != null) {
							imageData.Dispose();
						}
					}

				// if the type is 'field' then we need to send a normal
				// form variable

				} else {
					writer.Write(Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"" + item.name + "\"\r\n\r\n"));
					writer.Write(Encoding.UTF8.GetBytes(item.value + "\r\n"));
				}
			}

			writer.Write(Encoding.UTF8.GetBytes(contentBoundary));
			writer.Write(Encoding.UTF8.GetBytes("--"));

			// send the request. Now that we know the length
			// of the POST content, we can build the webrequest object
			// and send the request.

			hwRequest.ContentLength = memStream.Length;
			Stream requestStream = null;

			try {
				// Any WebException, including an error status from the server, is rethrown as a
				// plain Exception carrying only its message.
				byte[] sendData = memStream.ToArray();
				requestStream = hwRequest.GetRequestStream ();
				requestStream.Write(sendData, 0, sendData.Length);
				requestStream.Close();

				response = (HttpWebResponse) hwRequest.GetResponse();

				if (response == null) {
					throw new Exception("Failed to received response");
				}

				// Copying Cookies
				foreach (Cookie cookie in response.Cookies) {
					cookies.Add(cookie);
				}
			} catch (WebException e) {
				if (e.Response != null) {
					e.Response.Close();
				}
				throw new Exception("Error: " + e.Message);
			}

			return response;
		}

		public void Close() {
			return;
		}
	}
}
