/*
 * Runs wwwPost against an HttpListener on a free loopback port, answering one request per test on
 * a background task that records the raw body. The first test checks the user agent, the multipart
 * boundary, a text field, that the JPEG image part decodes to the bitmap's size, and how the
 * server's cookie merges with those passed in; the second checks that an error status throws.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MivaDex.wwwUtils;
using Xunit;

public class wwwPostTests
{
    /// <summary>Answers one request with STATUS and a cookie of its own; the task gives what it received.</summary>
    static Task<HttpListenerRequest> Answer(HttpListener listener, int status, MemoryStream body)
    {
        return Task.Run(delegate ()
        {
            HttpListenerContext context = listener.GetContext();
            // The body is copied before answering, so the test can read it after the task has
            // ended.
            context.Request.InputStream.CopyTo(body);
            context.Response.StatusCode = status;
            context.Response.AppendHeader("Set-Cookie", "server=fromserver; Path=/");
            context.Response.Close();
            return context.Request;
        });
    }

    static HttpListener Listen(out string url)
    {
        url = "http://127.0.0.1:" + Loopback.FreePort() + "/upload/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        return listener;
    }

    [Fact]
    public async Task PostsAFieldAndAJpegImageAndCollectsCookies()
    {
        string url;
        HttpListener listener = Listen(out url);
        MemoryStream received = new MemoryStream();
        Task<HttpListenerRequest> request = Answer(listener, 200, received);

        wwwPost post = new wwwPost("TestAgent/1.0");
        post.wwwVars.Add(new wwwPostVars { type = wwwVarType.Field, name = "caption", value = "holiday" });
        post.wwwVars.Add(new wwwPostVars { type = wwwVarType.File, name = "photo", fileName = "photo.jpg", image = new Bitmap(40, 30) });
        CookieCollection cookieSource = new CookieCollection();
        cookieSource.Add(new Cookie("session", "abc", "/", "127.0.0.1"));
        // A stale value for the cookie the server sets: the server's "fromserver" must replace it
        // while "session" is kept.
        cookieSource.Add(new Cookie("server", "stale", "/", "127.0.0.1"));
        CookieCollection cookies;
        post.getPostResponse(url, cookieSource, out cookies).Close();
        listener.Close();

        Assert.Equal("TestAgent/1.0", (await request).UserAgent);
        Assert.Equal("multipart/form-data; boundary=AaB03x", (await request).ContentType);
        // Latin-1 keeps one character a byte, so offsets in the text are offsets in the body.
        byte[] body = received.ToArray();
        string text = Encoding.GetEncoding("iso-8859-1").GetString(body);
        Assert.Contains("name=\"caption\"\r\n\r\nholiday\r\n", text);
        string imageHeaders = "Content-Disposition: form-data; name=\"photo\"; filename=\"photo.jpg\"\r\nContent-Type: image/jpeg\r\nContent-Transfer-Encoding: binary\r\n\r\n";
        Assert.Contains(imageHeaders, text);
        // The image bytes lie between its part headers and the CRLF that starts the next boundary;
        // decoding them shows the binary data arrived intact.
        int start = text.IndexOf(imageHeaders) + imageHeaders.Length;
        int end = text.IndexOf("\r\n" + post.contentBoundary, start);
        using (Image image = Image.FromStream(new MemoryStream(body, start, end - start)))
            Assert.Equal(new Size(40, 30), image.Size);

        Assert.Equal("fromserver", cookies["server"].Value);
        Assert.Equal("abc", cookies["session"].Value);
    }

    [Fact]
    public void AnErrorStatusThrowsWithItsMessage()
    {
        string url;
        HttpListener listener = Listen(out url);
        Answer(listener, 500, new MemoryStream());
        wwwPost post = new wwwPost();
        post.wwwVars.Add(new wwwPostVars { type = wwwVarType.Field, name = "caption", value = "holiday" });

        // Assert.Throws matches the exact type, so a subclass of Exception would fail this test.
        Exception error = Assert.Throws<Exception>(() => post.getPostResponse(url));
        Assert.StartsWith("Error: ", error.Message);
        listener.Close();
    }
}
