/*
 * Exercises a video-wall scene end to end. A static constructor starts a local MQTT broker and an
 * HTTP file server on free loopback ports, points the shared settings at them, and connects one
 * sending client. Each test then builds a fresh scene, finds its GroupCtrl and steps one frame;
 * Dispose quits the host afterwards. Tests drive the scene by publishing category lists or mode
 * messages and stepping frames until a condition holds. Parallel runs are disabled because every
 * test shares the working directory, the static settings and the Host frame loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using MqttLib;
using Newtonsoft.Json;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, through the scene that the start builds and the engine
/// stand-in's frame loop. A broker and the web stand-in run on free loopback ports.
/// </summary>
public class WallTests : IDisposable
{
    /// <summary>
    /// Messages on this topic carry a serialized ClassData and start a rebuild of every list.
    /// </summary>
    const string Open = "braranor/wall/class/open";
    /// <summary>
    /// Messages on this topic carry a JSON object whose mode value the scene reads to pick a
    /// layout.
    /// </summary>
    const string Control = "braranor/wall/class/control";
    /// <summary>
    /// Base address of the local file server; every thumbnail and video URL built by List points
    /// here.
    /// </summary>
    static readonly string Web;
    /// <summary>
    /// Connected once for the whole run and used to publish every test message.
    /// </summary>
    static readonly IMqtt Sender;
    /// <summary>
    /// Taken from a newly built scene in each test instance, so no test sees another test's
    /// objects.
    /// </summary>
    readonly GroupCtrl g;

    static WallTests()
    {
        string www = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(www, "stubs", "www"))) www = Path.GetDirectoryName(www);
        // A new temporary directory becomes the working directory, so each run starts with its own
        // Assets/StreamingAssets tree.
        string dir = Directory.CreateTempSubdirectory("wall").FullName;
        Directory.CreateDirectory(Path.Combine(dir, "Assets", "StreamingAssets"));
        Directory.SetCurrentDirectory(dir);
        // The "{0}" argument becomes the free port that Serve chooses.
        int mqttPort = Serve("mosquitto", "-p", "{0}");
        int webPort = Serve("python3", "-m", "http.server", "{0}", "--bind", "127.0.0.1", "--directory", Path.Combine(www, "stubs", "www"));
        Web = "http://127.0.0.1:" + webPort;
        // Both settings are set before any scene is built, since the static constructor runs
        // before the first test instance.
        LocalSetting.Default.MqttServer = "tcp://127.0.0.1:" + mqttPort;
        LocalSetting.Default.WebServiceUrl = Web + "/dice/newstart";
        Sender = MqttClientFactory.CreateClient(LocalSetting.Default.MqttServer, "tests", "", "", null);
        Sender.Connect(true);
    }

    public WallTests()
    {
        // One Host.Step runs the scene's first frame, so start-up work is done before a test body
        // runs.
        g = Program.BuildScene().GetComponentInChildren<GroupCtrl>();
        Host.Step();
    }

    public void Dispose()
    {
        // Ends the scene after each test; the publish test also calls Host.Quit inside its body.
        Host.Quit();
    }

    /// <summary>Starts a server on a free port ("{0}" in its arguments) until the tests end.</summary>
    static int Serve(string file, params string[] args)
    {
        // Binding to port 0 lets the OS pick a free loopback port, which is read and then released
        // for the server to use.
        TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        ProcessStartInfo start = new ProcessStartInfo(file) { RedirectStandardError = true, RedirectStandardOutput = true };
        // Each argument goes through string.Format with the port, so "{0}" becomes the port number
        // and other text passes through as written.
        foreach (string a in args) start.ArgumentList.Add(string.Format(a, port));
        Process p = Process.Start(start);
        // The server process is killed when the test process exits.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => p.Kill();
        // Polls with a TCP connect up to 100 times, 100 ms apart, and returns the port on the
        // first connection that succeeds.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); return port; } catch (SocketException) { Thread.Sleep(100); }
        }
        throw new Exception(file + " did not start");
    }

    /// <summary>A ClassData: each category is its name and then its video titles.</summary>
    static string List(params string[][] categories)
    {
        ClassData data = new ClassData { Title = "Wall" };
        foreach (string[] c in categories)
        {
            // The first entry is the category name and the rest are video titles, so "Old_Town"
            // becomes a media item whose url is Web + "/video.mp4?Old_Town". All items share the
            // same thumbnail.
            data.Datas.Add(new Class_Info { Main = c[0], medias = c.Skip(1).Select(t => new Media_Info { title = t, thumbnail = Web + "/thumb.png", url = Web + "/video.mp4?" + t }).ToList() });
        }
        return JsonConvert.SerializeObject(data);
    }

    static void Frames(Func<bool> until)
    {
        // Fails the test if Host.RunUntil does not see the condition hold within its limit of 15.
        Assert.True(Host.RunUntil(until, 15));
    }

    /// <summary>Starts a rebuild and steps frames until Loading is hidden again.</summary>
    void Rebuild(Action start)
    {
        start();
        // The first wait is needed because the loading panel is already hidden before the rebuild
        // starts, so waiting only for it to hide could pass at once.
        Frames(() => g.Loading_Obj.activeSelf && g.JsonLoading);
        Frames(() => !g.Loading_Obj.activeSelf);
    }

    void Build()
    {
        // The list holds Streets with three videos and People with four; later tests index cards
        // and players by these counts.
        Rebuild(() => Sender.Publish(Open, (MqttPayload)List(new[] { "Streets", "Old_Town", "Night_Market", "River_Walk" }, new[] { "People", "Tea_Makers", "Boat_Builders", "Sea_Walls", "Hill_Farms" }), QoS.BestEfforts, false));
    }

    static string[] Texts(System.Collections.Generic.IEnumerable<GameObject> buttons)
    {
        return buttons.Select(b => b.GetComponentInChildren<Text>().text).ToArray();
    }

    static Transform[] Children(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();
    }

    static string Card(Transform card)
    {
        // The card's second child holds two Text parts, read second then first, so a title such as
        // Old_Town is expected to come back as Old|Town.
        Transform titles = card.GetChild(1);
        return titles.GetChild(1).GetComponent<Text>().text + "|" + titles.GetChild(0).GetComponent<Text>().text;
    }

    [Fact]
    public void SettingsAreWrittenWithDefaultsAndSizeTheGrids()
    {
        string path = Path.Combine(Application.dataPath, "localSetting.xml");
        LocalSetting saved;
        // The scene writes this file at start-up; it is read back and compared with a freshly
        // constructed LocalSetting.
        using (FileStream f = File.OpenRead(path)) saved = (LocalSetting)new XmlSerializer(typeof(LocalSetting)).Deserialize(f);
        LocalSetting defaults = new LocalSetting();
        Assert.Equal(defaults.MainButtonSize, saved.MainButtonSize);
        Assert.Equal(defaults.MainButtonSize_One, saved.MainButtonSize_One);
        // The saved server equals the default value, not the loopback address set in the static
        // constructor.
        Assert.Equal(defaults.MqttServer, saved.MqttServer);
        StartCtrlUI ui = g.transform.parent.gameObject.GetComponentInChildren<StartCtrlUI>();
        Assert.All(ui.gg, grid => Assert.Equal(LocalSetting.Default.MainButtonSize, grid.cellSize));
        Assert.Equal(LocalSetting.Default.MainButtonSize_One, ui.gg_one.cellSize);
    }

    [Fact]
    public void OpenMessageBuildsBothLayoutsAndALaterListReplacesIt()
    {
        Build();
        Assert.Equal(new[] { "Streets", "People" }, Texts(g.MainButton_One));
        Assert.All(g.mainButtonGroup, column => Assert.Equal(new[] { "Streets", "People" }, Texts(column._button)));
        // Column 0 of the one-layout view holds the three Streets cards.
        Assert.Equal(new[] { "Old|Town", "Night|Market", "River|Walk" }, Children(g.MoviePos_One[0]).Select(Card));
        Assert.Equal(new[] { "Tea|Makers", "Boat|Builders", "Sea|Walls", "Hill|Farms" }, Children(g.moviePos[2].Group_pos[1]).Select(Card));
        // Every card built from a thumb.png thumbnail ends up with a sprite.
        Assert.All(g.MoviePos_One.Concat(g.moviePos[1].Group_pos).SelectMany(Children), card => Assert.NotNull(card.GetChild(0).GetComponent<Image>().sprite));
        for (int q = 0; q < 3; q++)
        {
            // Each of the three columns holds seven players, the three Streets videos plus the
            // four People videos; player [1][3] is the fourth People video.
            Assert.Equal(7, g.AVProMediaGroup[q].childCount);
            MediaPlayer player = g._avproClass[q].avproGroup[1]._media[3];
            Assert.Equal(Web + "/video.mp4?Hill_Farms", player.m_VideoPath);
            Assert.Equal(60000, player.Info.GetDurationMs());
        }
        Assert.Equal("Wall", g.D_Info.Title);
        Assert.Equal("Hill_Farms", g.D_Info.J_Info[1].M_Class[3].title);
        Assert.Equal(340, M_MainTitle_Ctrl.instance.M_Image.sizeDelta.x);
        Assert.False(g.Loading_Obj.activeSelf);

        // References to the old cards and players are kept so the test can check that the next
        // rebuild destroyed them.
        Transform[] oldCards = g.moviePos[0].Group_pos.SelectMany(Children).ToArray();
        Transform[] oldPlayers = Children(g.AVProMediaGroup[0]);
        Rebuild(() => Sender.Publish(Open, (MqttPayload)List(new[] { "Harbour", "Tide_Pools" }), QoS.BestEfforts, false));
        Assert.Equal(new[] { "Harbour" }, Texts(g.MainButton_One));
        Assert.Equal(new[] { "Tide|Pools" }, g.moviePos[0].Group_pos.SelectMany(Children).Select(Card));
        Assert.Equal(1, g.AVProMediaGroup[0].childCount);
        // A destroyed Unity object converts to false, so Assert.False(o) checks that each old
        // object was destroyed.
        Assert.All(oldCards.Concat(oldPlayers), o => Assert.False(o));

        // A thumbnail URL pointing to missing.png still produces a card with its title.
        Rebuild(() => Sender.Publish(Open, (MqttPayload)List(new[] { "Docks", "Dock_Cranes" }).Replace("thumb.png", "missing.png"), QoS.BestEfforts, false));
        Assert.Equal(new[] { "Dock|Cranes" }, g.moviePos[0].Group_pos.SelectMany(Children).Select(Card));
    }

    [Fact]
    public void ControlMessageSwitchesLayoutExceptDuringARebuildOrForOtherValues()
    {
        MqttHelper mqtt = MqttHelper.instance;
        // The test waits only until JsonLoading is set, so the mode message below arrives while
        // the rebuild is still running.
        Sender.Publish(Open, (MqttPayload)List(new[] { "Streets", "Old_Town" }), QoS.BestEfforts, false);
        Frames(() => g.JsonLoading);
        Sender.Publish(Control, (MqttPayload)"{\"mode\":\"0\"}", QoS.BestEfforts, false);
        Frames(() => mqtt.list_Mode != null && mqtt.list_Mode.mode == "0");
        // The message was received but did not change the layout because it arrived during the
        // rebuild.
        Assert.False(g.IsOnMod);
        Frames(() => !g.JsonLoading);

        // The same value sent after the rebuild switches to the one-item layout.
        Sender.Publish(Control, (MqttPayload)"{\"mode\":\"0\"}", QoS.BestEfforts, false);
        Frames(() => g.IsOnMod);
        Assert.True(g.OneMod_Obj.activeSelf);
        Assert.False(g.ThreeMod_Obj.activeSelf);
        Sender.Publish(Control, (MqttPayload)"{\"mode\":\"2\"}", QoS.BestEfforts, false);
        // Mode "2" is received but leaves the layout unchanged.
        Frames(() => mqtt.list_Mode.mode == "2");
        Assert.True(g.IsOnMod);
        Assert.True(g.OneMod_Obj.activeSelf);
        Sender.Publish(Control, (MqttPayload)"{\"mode\":\"1\"}", QoS.BestEfforts, false);
        Frames(() => !g.IsOnMod);
        Assert.False(g.OneMod_Obj.activeSelf);
        Assert.True(g.ThreeMod_Obj.activeSelf);
    }

    [Fact]
    public void PublishReachesASubscriberWhileConnectedAndNotAfterQuit()
    {
        IMqtt listener = MqttClientFactory.CreateClient(LocalSetting.Default.MqttServer, "listener", "", "", null);
        string got = null;
        listener.PublishArrived += (s, e) => { got = (string)e.Payload; return true; };
        listener.Connect(true);
        listener.Subscribe("braranor/wall/test", QoS.BestEfforts);
        // The scene's helper publishes to a topic the separate listener subscribed to.
        MqttHelper.instance.Publish("braranor/wall/test", "hello");
        Frames(() => got == "hello");
        Host.Quit();
        // After Host.Quit, 300 ms pass and the listener still holds only the first payload.
        MqttHelper.instance.Publish("braranor/wall/test", "after quit");
        Thread.Sleep(300);
        Assert.Equal("hello", got);
        listener.Disconnect();
    }

    [Fact]
    public void WebServiceBuildsFromVideoInfoAndAFailedRequestBuildsNothing()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "Video_Info.json");
        // The categories written to Video_Info.json are the ones the web service rebuild is
        // expected to show.
        File.WriteAllText(file, List(new[] { "Streets", "Old_Town" }, new[] { "People", "Tea_Makers" }));
        Rebuild(() => WebServiceManager.instance.GetPlayerInfo());
        Assert.Equal(new[] { "Streets", "People" }, Texts(g.MainButton_One));

        string url = LocalSetting.Default.WebServiceUrl;
        TextWriter console = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            // Points the request at port 9 on loopback, where no server from this run listens.
            // Error output is captured so the logged error can be checked.
            LocalSetting.Default.WebServiceUrl = "http://127.0.0.1:9/dice/newstart";
            WebServiceManager.instance.GetPlayerInfo();
            // The condition never holds, so this only lets about 0.3 time units of frames pass.
            Host.RunUntil(() => false, 0.3);
        }
        finally
        {
            // Restores the URL and the error writer even if a step fails, because both are shared
            // by later tests.
            LocalSetting.Default.WebServiceUrl = url;
            Console.SetError(console);
        }
        Assert.Contains("[Check] Request Finished with Error!", log.ToString());
        Assert.False(g.Loading_Obj.activeSelf);
        // The failed request leaves the two buttons from the previous build in place.
        Assert.Equal(2, g.MainButton_One.Count);

        File.WriteAllText(file, List(new[] { "Harbour", "Tide_Pools" }));
        Rebuild(() => WebServiceManager.instance.TestJsonLoad());
        Assert.Equal(new[] { "Harbour" }, Texts(g.MainButton_One));
    }

    [Fact]
    public void CategoryButtonsPagingAndSliderMoveTheLists()
    {
        Build();
        // Clicking the second button of column 0 changes only that column; column 1 still shows
        // its first group.
        Host.Click(g.mainButtonGroup[0]._button[1]);
        Assert.Same(g.TextImage_Click, g.mainButtonGroup[0]._button[1].GetComponent<Image>().sprite);
        Assert.Same(g.TextImage_Idel, g.mainButtonGroup[0]._button[0].GetComponent<Image>().sprite);
        Assert.False(g.moviePos[0].Group_pos[0].gameObject.activeSelf);
        Assert.True(g.moviePos[0].Group_pos[1].gameObject.activeSelf);
        Assert.True(g.moviePos[1].Group_pos[0].gameObject.activeSelf);
        // For four People cards, the expected height is 870 plus three steps of 290.
        Assert.Equal(new Vector2(550, 870 + 3 * 290), g.MovieGroup[0].sizeDelta);
        // Five Next presses stop at 3 × 290, and five Back presses stop at 0, so paging is clamped
        // at both ends.
        for (int i = 0; i < 5; i++) g.Next_Btn(0);
        Assert.Equal(3 * 290, g.MovieGroup[0].anchoredPosition.y);
        for (int i = 0; i < 5; i++) g.Back_Btn(0);
        Assert.Equal(0, g.MovieGroup[0].anchoredPosition.y);
        g.slider_Ctrl[1].me.value = 0.5f;
        g.slider_Ctrl[1].OnDrag();
        // Column 1 shows three Streets cards, so its range is 2 × 290 = 580, and a slider value of
        // 0.5 gives 290.
        Assert.Equal(290, g.MovieGroup[1].anchoredPosition.y);

        g.ChangeMod_One();
        Host.Click(g.MainButton_One[1]);
        Assert.Same(g.TextImage_Click, g.MainButton_One[1].GetComponent<Image>().sprite);
        Assert.False(g.MoviePos_One[0].gameObject.activeSelf);
        Assert.True(g.MoviePos_One[1].gameObject.activeSelf);
        for (int i = 0; i < 3; i++) g.Next_Btn(0);
        Assert.Equal(-910, g.MovieGroup_Pos.anchoredPosition.x);
        for (int i = 0; i < 3; i++) g.Back_Btn(0);
        Assert.Equal(0, g.MovieGroup_Pos.anchoredPosition.x);
    }

    [Fact]
    public void ClickingACardOpensItsPlayPageThatPlaysPausesAndExits()
    {
        Build();
        // Child 1 of column 2's first group is the Night_Market card, which uses player [2][0][1].
        Host.Click(g.moviePos[2].Group_pos[0].GetChild(1).gameObject);
        GroupInfo column = g.groupInfo[2];
        Assert.Same(g._avproClass[2].avproGroup[0]._media[1], column.mainPlayer._mediaPlayer);
        Assert.Equal("NightMarket紀錄片", column.PlayMovieName.text);
        Assert.Same(g.PlayerPageBGImage[1], column.PlayPage.GetComponent<Image>().sprite);
        PlayPauseExit(2, column.mainPlayer._mediaPlayer, column.PlayPage, column.Player_Btn);

        g.ChangeMod_One();
        // In the one-item layout, card 2 of People is Sea_Walls, which uses column 0's player
        // [0][1][2].
        Host.Click(g.MoviePos_One[1].GetChild(2).gameObject);
        Assert.Same(g._avproClass[0].avproGroup[1]._media[2], g.mainMovie._mediaPlayer);
        Assert.Equal("SeaWalls紀錄片", g.MovieTitle_One.text);
        Assert.Same(g.PlayerPageBGImage_One[2], g.PlayPage.GetComponent<Image>().sprite);
        PlayPauseExit(0, g.mainMovie._mediaPlayer, g.PlayPage, g.Play_Btn);
    }

    void PlayPauseExit(int column, MediaPlayer player, GameObject page, GameObject playButton)
    {
        Assert.True(page.activeSelf);
        g.PlayerMovie(column);
        Assert.True(player.Control.IsPlaying());
        Assert.False(playButton.activeSelf);
        // Lets playback run briefly so the paused time is above zero.
        Host.RunUntil(() => false, 0.1);
        g.PauseMovie(column);
        Assert.False(player.Control.IsPlaying());
        Assert.True(playButton.activeSelf);
        Assert.True(player.Control.GetCurrentTimeMs() > 0);
        g.Exit_Btn(column);
        // Exiting rewinds the player to 0 ms and hides the page.
        Assert.Equal(0, player.Control.GetCurrentTimeMs());
        Assert.False(page.activeSelf);
    }

    [Fact]
    public void SeekBarFollowsPlaybackAndSeeksBySliderAndOncePerTouch()
    {
        Build();
        Host.Click(g.moviePos[0].Group_pos[0].GetChild(0).gameObject);
        MoiveBar_Ctrl bar = g.movieBar_Ctrl[0];
        MediaPlayer player = bar.PlayingPlayer;
        g.PlayerMovie(0);
        Host.RunUntil(() => false, 0.2);
        bar.OnVideoSliderDown();
        Assert.False(player.Control.IsPlaying());
        Host.Step();
        // While the slider is held, one frame sets its value to the playback time as a fraction of
        // the 60000 ms duration.
        Assert.Equal(player.Control.GetCurrentTimeMs() / 60000, bar._videoSeekSlider.value);
        Assert.True(bar._videoSeekSlider.value > 0);
        bar.OnVideoSliderUp();
        Assert.True(player.Control.IsPlaying());
        g.PauseMovie(0);
        bar._videoSeekSlider.value = 0.5f;
        bar.OnVideoSeekSlider();
        // A slider value of 0.5 on a 60000 ms video seeks to 30000 ms.
        Assert.Equal(30000, player.Control.GetCurrentTimeMs());

        GameObject touch = new GameObject("Finger") { tag = "TouchPoint" };
        Collider2D finger = touch.AddComponent<Collider2D>();
        bar.me.transform.position = new Vector3(400, 0);
        // The bar sits at x 400, so the finger at 400 − 5 − 169 = 226 lies left of the point 395.
        touch.transform.position = new Vector3(400 - 5 - 169, 0);
        Host.SendMessage(bar.gameObject, "OnTriggerStay2D", finger);
        // Without OnVideoSliderFirstClick, the touch does not seek.
        Assert.Equal(30000, player.Control.GetCurrentTimeMs());
        bar.OnVideoSliderFirstClick();
        Host.SendMessage(bar.gameObject, "OnTriggerStay2D", finger);
        // After the first click, the touch at 226 seeks to 15000 ms, a quarter of 60000.
        Assert.Equal(15000, player.Control.GetCurrentTimeMs());
        touch.transform.position = new Vector3(400 - 5 + 169, 0);
        Host.SendMessage(bar.gameObject, "OnTriggerStay2D", finger);
        // A second touch event during the same press does not seek again, even from the right
        // side.
        Assert.Equal(15000, player.Control.GetCurrentTimeMs());
        bar.OnVideoSliderUp();
        bar.OnVideoSliderFirstClick();
        Host.SendMessage(bar.gameObject, "OnTriggerStay2D", finger);
        // After release and a new first click, the touch at 400 − 5 + 169 = 564 seeks to 45000 ms,
        // three quarters of the video.
        Assert.Equal(45000, player.Control.GetCurrentTimeMs());
    }
}
