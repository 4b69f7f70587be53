/*
 * Each test gets its own temporary folder of update descriptions and an update server on a free
 * loopback port, built in the constructor and torn down in Dispose, and drives Updater against it
 * over real HTTP. The server answers a POST by the form's application name and a GET by the URL
 * path, so the same files serve both kinds of check. The pop-up test runs the modal dialog on its
 * own STA thread and clicks a button from a timer.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using MivaDex.Updater;
using Xunit;

public class UpdaterTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// Field initialisers run before the constructor body, so the port is chosen before the server
    /// starts on it.
    /// </summary>
    readonly int port = Loopback.FreePort();
    readonly HttpListener server;

    public UpdaterTests()
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "TestApp.xml"), Description("TestApp", 2, "<p>Faster reads</p>"));
        // Its major version 9 is above the client's 1, so the test expecting no update for it
        // turns on the "No update" description rather than on the version.
        File.WriteAllText(Path.Combine(folder, "UpToDateApp.xml"), Description("UpToDateApp", 9, "No update"));
        server = UpdateServer.Program.Start(port, folder);
    }

    public void Dispose()
    {
        server.Close();
        Directory.Delete(folder, true);
    }

    static string Description(string application, int major, string details)
    {
        // Minor and patch are fixed at 1 and 0, matching what Post sends, so only the major number
        // differs; the .invalid hosts are never contacted, and their URLs are only compared as
        // text.
        return "<Update><Application>" + application + "</Application><VersionMajor>" + major + "</VersionMajor>"
            + "<VersionMinor>1</VersionMinor><VersionPatch>0</VersionPatch><Description>" + details + "</Description>"
            + "<DownloadURL>http://downloads.invalid/" + application + ".zip</DownloadURL>"
            + "<DetailsURL>http://downloads.invalid/" + application + ".html</DetailsURL></Update>";
    }

    Updater Post(string application, int major)
    {
        Updater updater = new Updater(application, "http://127.0.0.1:" + port + "/check", major, 1, 0);
        // The server reads the guid field from the posted form and throws while answering when it
        // is absent.
        updater.SetGuid(Guid.NewGuid().ToString());
        return updater;
    }

    [Fact]
    public void CheckUpdatePostFindsANewerVersion()
    {
        Updater updater = Post("TestApp", 1);
        Assert.True(updater.CheckUpdatePost());
        Assert.True(updater.ValidateUpdate());
        Assert.Equal("http://downloads.invalid/TestApp.zip", updater.GetUpdate());
        Assert.Equal("<p>Faster reads</p>", updater.DisplayUpdateText());
    }

    [Fact]
    public void ValidateUpdateIsFalseForTheSameVersionAndForNoUpdate()
    {
        Updater sameVersion = Post("TestApp", 2);
        Assert.True(sameVersion.CheckUpdatePost());
        Assert.False(sameVersion.ValidateUpdate());
        Updater noUpdate = Post("UpToDateApp", 1);
        Assert.True(noUpdate.CheckUpdatePost());
        Assert.False(noUpdate.ValidateUpdate());
    }

    [Fact]
    public void CheckUpdatePostFailsForAnApplicationWithNoDescription()
    {
        // No UnknownApp.xml exists in the folder, so the server answers 404.
        Assert.False(Post("UnknownApp", 1).CheckUpdatePost());
    }

    [Fact]
    public void CheckUpdateSimpleLoadsTheDescriptionAtItsUrl()
    {
        Updater updater = new Updater("TestApp", "http://127.0.0.1:" + port + "/TestApp.xml", 1);
        Assert.True(updater.CheckUpdateSimple());
        Assert.Equal("http://downloads.invalid/TestApp.zip", updater.GetUpdate());
    }

    [Fact]
    public void BothChecksGoThroughTheProxy()
    {
        Updater updater = new Updater("TestApp", "http://updates.invalid/TestApp.xml", 1);
        updater.ProxyString = "http://127.0.0.1/";
        updater.ProxyPort = port;
        Assert.True(updater.CheckUpdateSimple());
        Assert.True(updater.CheckUpdatePost());
        Assert.Equal("http://downloads.invalid/TestApp.zip", updater.GetUpdate());
    }

    [Fact]
    public void ParseUpdateResponseRejectsAnotherApplicationAndAMissingElement()
    {
        Updater updater = Post("TestApp", 1);
        XmlDocument other = new XmlDocument();
        other.LoadXml(Description("OtherApp", 2, "x"));
        Assert.Throws<InvalidProgramException>(() => updater.ParseUpdateResponse(other));
        XmlDocument missing = new XmlDocument();
        missing.LoadXml(Description("TestApp", 2, "x").Replace("<VersionPatch>0</VersionPatch>", ""));
        Assert.Throws<XmlException>(() => updater.ParseUpdateResponse(missing));
    }

    [Fact]
    public void DisplayUpdatePopUpAnswersTheButtonClicked()
    {
        Assert.True(ClickInPopUp(form => form.AcceptButton));
        Assert.False(ClickInPopUp(form => form.CancelButton));
    }

    bool ClickInPopUp(Func<Form, IButtonControl> button)
    {
        Updater updater = Post("TestApp", 1);
        XmlDocument description = new XmlDocument();
        description.LoadXml(Description("TestApp", 2, "<p>Faster reads</p>"));
        // The description is parsed directly, so the pop-up has content without any network check.
        updater.ParseUpdateResponse(description);
        bool answer = false;
        Thread window = new Thread(delegate ()
        {
            // A Forms timer ticks through this thread's message loop, which the modal dialog keeps
            // running; it stops before clicking so the button is pressed only once.
            System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer();
            clicker.Interval = 300;
            clicker.Tick += delegate
            {
                if (Application.OpenForms.Count > 0)
                {
                    clicker.Stop();
                    button(Application.OpenForms[0]).PerformClick();
                }
            };
            clicker.Start();
            answer = updater.DisplayUpdatePopUp();
            clicker.Dispose();
        });
        window.SetApartmentState(ApartmentState.STA);
        window.Start();
        window.Join();
        return answer;
    }
}
