/*
 * Runs each web-service client against a local Services host on a free loopback port, mostly on a
 * UI thread. There, replies arrive through events that the test awaits by pumping messages.
 * Register seeds that host through update.php, so the listing and portal clients have servers to
 * return. The tests cover server registration, user counts and removal; the certified connect; the
 * server listing and portal entries; the caller-address lookup and its help form; port checks
 * against an open and a closed port; ad delivery with its shown-ads file; and a plain request on
 * port 80.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Common.Multiplayer;
using Common.Multiplayer.Forms;
using Common.Network;
using Common.Network.Advertising;
using Common.Network.Simplification;
using Xunit;
using Services = WebServices.WebServices;

namespace Common.Tests
{
    /// <summary>The web-service clients against the stand-in on 127.0.0.1.</summary>
    public class WebServiceTests
    {
        /// <summary>Registers a server with the stand-in's central server as ServerCentral.Connect does.</summary>
        private static void Register(Services services, string code, string name, int max, int users)
        {
            // The updateusers call names the server by the same code sent in the connect call, so
            // it updates that entry.
            using (WebClient client = new WebClient())
            {
                // Only the server name is escaped; an ampersand in a name such as Kings & Queens
                // would otherwise split the query string.
                client.DownloadString(services.BaseUrl + "/update.php?cmd=connect&code=" + code + "&sname=" + Uri.EscapeDataString(name) + "&product=Sim&passwd=1&oname=op&max=" + max + "&lang=EN");
                client.DownloadString(services.BaseUrl + "/update.php?cmd=updateusers&code=" + code + "&count=" + users);
            }
        }

        [Fact]
        public void ServerCentralRegistersUpdatesAndRemovesTheServer()
        {
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    // The maximum of 4 passed here is read back later as held.Max.
                    ServerCentral central = new ServerCentral("S1", "Op", "Main Line", "Sim", true, 4, services.BaseUrl, "en");
                    // A 100 ms interval makes the timed work happen quickly enough to finish
                    // within PumpUntil's wait.
                    central.timer.Interval = 100;
                    int[] rating = null;
                    central.notifyRating += (r, logins, up, down) => rating = new[] { r, logins, up, down };
                    central.Connect();
                    // Two increments and one decrement leave one user, which matches the Users
                    // value of 1 stored for S1.
                    central.IncrementUserCount();
                    central.IncrementUserCount();
                    central.DecrementUserCount();
                    central.KeepAlive();
                    Assert.True(TestUtil.PumpUntil(() => rating != null));
                    // rating holds the four values passed to notifyRating, in the order the
                    // handler received them.
                    Assert.Equal(new[] { 1, 1, 2, 1 }, rating);
                    Services.Server held = services.Servers["S1"];
                    Assert.Equal(new object[] { "Main Line", "Op", "1", 4, 1 }, new object[] { held.ServerName, held.OperatorName, held.Password, held.Max, held.Users });

                    // Waiting up to ten seconds on Kill's handle lets the removal finish before
                    // the server list is checked for emptiness.
                    Assert.True(central.Kill().AsyncWaitHandle.WaitOne(10000));
                    Assert.Empty(services.Servers);
                    central.Dispose();

                    ServerCentral certified = new ServerCentral("S2", "Op", "Branch", "Sim", false, 2, services.BaseUrl, "en");
                    bool uncertified = false;
                    certified.notifyUncertified += () => uncertified = true;
                    // Connecting with a certificate and a hash is expected to raise
                    // notifyUncertified, which the test waits for.
                    certified.Connect("CERT", "hash");
                    Assert.True(TestUtil.PumpUntil(() => uncertified));
                    certified.Dispose();

                    // Kill while a tick's request is still running sends the kill after it.
                    ServerCentral busy = new ServerCentral("S3", "Op", "Spur", "Sim", false, 2, services.BaseUrl, "en");
                    busy.timer.Interval = 100;
                    IAsyncResult killed = null;
                    // The null check means only the first tick calls Kill; later ticks leave the
                    // first result in place.
                    busy.timer.Tick += (o, e) => { if (killed == null) killed = busy.Kill(); };
                    busy.Connect();
                    // Both conditions are needed: S3's absence only proves removal once Kill has
                    // been called and its request has completed.
                    Assert.True(TestUtil.PumpUntil(() => killed != null && killed.IsCompleted));
                    Assert.False(services.Servers.ContainsKey("S3"));
                    busy.Dispose();
                });
        }

        [Fact]
        public void ServerCentralClientListsTheRegisteredServers()
        {
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    // Two servers, with different user counts and one name containing an
                    // ampersand, exercise the parsing of the listing.
                    Register(services, "A", "Alpha", 4, 2);
                    Register(services, "B", "Kings & Queens", 8, 0);
                    ServerCentralClient client = new ServerCentralClient(services.BaseUrl + "/servers.php");
                    List<ServerCentralItem> found = null;
                    client.foundServers += servers => found = servers;
                    client.QueryServers();
                    Assert.True(TestUtil.PumpUntil(() => found != null));
                    // Each server is formatted as code, name, users/max and password flag; the
                    // lines are sorted so the listing's own order does not matter.
                    Assert.Equal(new[] { "A Alpha 2/4 True", "B Kings & Queens 0/8 True" },
                        found.Select(s => s.ServerCode + " " + s.ServerName + " " + s.CurrentUsers + "/" + s.MaxUsers + " " + s.UsePassWord).OrderBy(s => s));
                    client.Dispose();
                });
        }

        [Fact]
        public void PortalQueryAndPortalJoinControlReportThePortalEntries()
        {
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    Register(services, "P1", "Portal", 4, 1);
                    // The same API key is used for this query and for the join control below.
                    PortalQuery query = new PortalQuery(services.BaseUrl + "/portal.php") { APIkey = "KEY" };
                    List<PortalInfo> entries = null;
                    query.updatePortalInformation += info => entries = info;
                    Assert.True(query.BeginQuery());
                    Assert.True(TestUtil.PumpUntil(() => entries != null));
                    // Single also asserts that exactly one portal entry came back, for the one
                    // registered server.
                    Assert.Equal("Sim P1", entries.Single().Application + " " + entries.Single().ServerCode);
                    query.Dispose();

                    using (PortalJoinControl join = new PortalJoinControl { URL = services.BaseUrl + "/portal.php", APIKey = "KEY" })
                    {
                        // The join control's list view is found by type, because the test has no
                        // named access to it.
                        ListView list = join.Controls.OfType<ListView>().Single();
                        join.Query();
                        Assert.True(TestUtil.PumpUntil(() => list.Items.Count > 0));
                        // The first column shows the application, which was registered as product
                        // Sim.
                        Assert.Equal("Sim", list.Items[0].Text);
                    }
                });
        }

        [Fact]
        public void WhatIsMyIPAndIPHelpFormDetectTheCallersAddress()
        {
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    WhatIsMyIP lookup = new WhatIsMyIP(services.BaseUrl + "/ip.php");
                    IPAddress address = null;
                    lookup.onResult += a => address = a;
                    lookup.Query();
                    Assert.True(TestUtil.PumpUntil(() => address != null));
                    // The request comes from loopback, so the detected caller address is
                    // 127.0.0.1.
                    Assert.Equal(IPAddress.Loopback, address);
                    lookup.Dispose();

                    using (IPHelpForm form = new IPHelpForm(SystemIcons.Application, services.BaseUrl + "/ip.php"))
                    {
                        // PerformClick does nothing on a control that cannot be selected, so the
                        // form is shown before its buttons are clicked.
                        form.Show();
                        ((Button)form.Controls["detectButton"]).PerformClick();
                        Assert.True(TestUtil.PumpUntil(() => form.Controls["wanIPLabel"].Text == "127.0.0.1"));
                        ((Button)form.Controls["wanUseButton"]).PerformClick();
                        // The use button copies the detected address into IPAddress and closes the
                        // form with OK.
                        Assert.Equal("127.0.0.1", form.IPAddress);
                        Assert.Equal(DialogResult.OK, form.DialogResult);
                    }
                });
        }

        [Fact]
        public void PortCheckTellsOpenFromClosedPortsByAddressAndByServerCode()
        {
            // Port 0 lets the system choose a port; the listener stays open throughout so that
            // port reads as open.
            TcpListener open = new TcpListener(IPAddress.Loopback, 0);
            open.Start();
            // A port returned by FreePort has no listener, so it serves as the closed case.
            ushort openPort = (ushort)((IPEndPoint)open.LocalEndpoint).Port, closedPort = (ushort)TestUtil.FreePort();
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    string url = services.BaseUrl + "/portcheck.php";
                    // Each PortCheck is queried and waited on for up to 30 seconds, then disposed;
                    // its success flag and details are joined into one string.
                    Func<PortCheck, string> check = portCheck =>
                    {
                        string result = null;
                        portCheck.PortCheckResult += (success, details) => result = success + " " + details;
                        portCheck.Query();
                        Assert.True(TestUtil.PumpUntil(() => result != null, 30000));
                        portCheck.Dispose();
                        return result;
                    };
                    Assert.StartsWith("True", check(new PortCheck(url, "127.0.0.1", openPort)));
                    // The same check goes through a short connect number built from the address
                    // and port, which must lead to the same endpoint.
                    Assert.StartsWith("True", check(new PortCheck(url, ConnectNumber.CreateShort(IPAddress.Loopback, openPort))));
                    // A closed port gives False with details starting ERROR, for both the address
                    // form and the connect-number form.
                    Assert.StartsWith("False ERROR", check(new PortCheck(url, "127.0.0.1", closedPort)));
                    Assert.StartsWith("False ERROR", check(new PortCheck(url, ConnectNumber.CreateShort(IPAddress.Loopback, closedPort))));
                    // No checker at all: the transport error is the detail.
                    Assert.NotEqual("False ", check(new PortCheck("http://127.0.0.1:" + closedPort + "/portcheck.php", "127.0.0.1", openPort)));
                });
            // Stopped only after the UI work returns, so the open port keeps listening through
            // every check.
            open.Stop();
        }

        [Fact]
        public void AdManagerRaisesTheAdAndRecordsItAsShown()
        {
            // A unique temp file holds the shown-ads list, so separate runs never share history.
            string shown = Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid().ToString("N") + ".txt");
            using (Services services = new Services(TestUtil.FreePort()))
                TestUtil.OnUiThread(() =>
                {
                    // No query call follows; the test relies on AdManager fetching by itself and
                    // then raising OnAdAvailable.
                    AdManager ads = new AdManager(shown, services.BaseUrl + "/ad.php", "Sim", "en");
                    AdManager available = null;
                    ads.OnAdAvailable += sender => available = sender;
                    Assert.True(TestUtil.PumpUntil(() => available != null));
                    // The text and URL both carry the product and language passed to the
                    // constructor.
                    Assert.Equal("Try Sim (en) " + services.BaseUrl + "/Sim", ads.CurrentAdText + " " + ads.CurrentAdURL);
                    Assert.Equal(new Size(120, 60), ads.CurrentAdImage.Size);
                    // The test later expects the file to hold Sim-en, the product and language of
                    // this ad.
                    ads.UpdateAdCode();
                    ads.Dispose();
                });
            // The file is read after the UI block has finished, so Dispose has already run.
            Assert.Equal(new[] { "Sim-en" }, File.ReadAllLines(shown));
            File.Delete(shown);
        }

        [Fact]
        public void HttpWebRequestExGetsThePageBody()
        {
            // HttpWebRequestEx always connects to port 80.
            using (Services services = new Services(80))
                TestUtil.OnUiThread(() =>
                {
                    // Host and address are both loopback; ip.php answers with the caller's
                    // address, so the body is known in advance.
                    HttpWebRequestEx request = new HttpWebRequestEx("127.0.0.1", "127.0.0.1", "/ip.php");
                    string body = null;
                    request.OnCompleted += (error, cancelled, result) => body = result;
                    request.BeginGetResponse();
                    Assert.True(TestUtil.PumpUntil(() => body != null));
                    Assert.Equal("127.0.0.1", body);
                    request.Dispose();
                });
        }
    }
}
