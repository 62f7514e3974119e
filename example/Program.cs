// The start: builds the objects that the scene would hold, fills the scripts' fields as the scene
// would, and runs the engine stand-in's frame loop until Ctrl+C or SIGTERM. Art is blank.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Only builds: no script has run yet, because the first Host.Step is what calls Awake and
        // Start. So every field set in BuildScene is in place before any Awake.
        BuildScene();
        // Either signal handler below sets this flag. Setting Cancel to true stops the runtime
        // from ending the process on the signal, so the loop returns normally and Host.Quit still
        // sends OnApplicationQuit and OnDisable.
        bool stop = false;
        using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop = true; });
        using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop = true; });
        // With double.MaxValue as the time-out, only the stop flag ends the loop; each pass steps
        // one frame and then sleeps 10 ms.
        Host.RunUntil(() => stop, double.MaxValue);
        Host.Quit();
    }

    /// <summary>Builds the scene under one root object and returns the root.</summary>
    public static GameObject BuildScene()
    {
        Transform root = new GameObject("Scene").transform;
        GameObject prefabs = Obj("Prefabs", root);
        // Templates sit under an inactive parent, so their scripts never run in the frame loop.
        // FindGameObjectsWithTag also skips them, so the tagged player template below is never
        // found; only active clones of it are.
        prefabs.SetActive(false);

        GroupCtrl g = Add<GroupCtrl>("GroupCtrl", root);
        g.OneMod_Obj = Obj("OneMod", root);
        // The one-column layout starts hidden, leaving the three-column layout active.
        g.OneMod_Obj.SetActive(false);
        g.ThreeMod_Obj = Obj("ThreeMod", root);
        g.Loading_Obj = Obj("Loading", root);
        // A button template with an Image, a Button and a child Text. Button.Clone gives each copy
        // its own empty onClick, so listeners added to a clone stay on that clone.
        g.MainButton_Pre = Obj("MainButton", prefabs.transform);
        g.MainButton_Pre.AddComponent<Image>();
        g.MainButton_Pre.AddComponent<Button>();
        Add<Text>("Text", g.MainButton_Pre.transform);
        g.MovieGroup_Pre = Obj("MovieGroup", prefabs.transform);
        g.VideoImage_Pre = Card(prefabs.transform);
        g.VideoImage_Pre_One = Card(prefabs.transform);
        g.MediaPlayer_Pre = Add<MediaPlayer>("MediaPlayer", prefabs.transform).gameObject;
        g.MediaPlayer_Pre.tag = "AVPro Media";
        // Three sprites in each array, the same count as the columns built below; all of them are
        // blank.
        g.MovieImage_LeftImage = new[] { new Sprite(), new Sprite(), new Sprite() };
        g.PlayerPageBGImage = new[] { new Sprite(), new Sprite(), new Sprite() };
        g.PlayerPageBGImage_One = new[] { new Sprite(), new Sprite(), new Sprite() };
        g.TextImage_Click = new Sprite();
        g.TextImage_Idel = new Sprite();
        g.TxtColor_Click = new Color32(255, 255, 255, 255);
        g.TxtColor_Idel = new Color32(128, 128, 128, 255);
        // One player sits directly under the root and is shared by the one-column display and, in
        // the loop, by each column's display.
        g.mm = Add<MediaPlayer>("mm", root);

        Transform one = g.OneMod_Obj.transform;
        g.mainMovie = Add<DisplayUGUI>("mainMovie", one);
        g.mainMovie._mediaPlayer = g.mm;
        g.PlayPage = Page(one);
        g.Play_Btn = Obj("Play_Btn", g.PlayPage.transform);
        g.Pause_Btn = Obj("Pause_Btn", g.PlayPage.transform);
        g.MovieTitle_One = Add<Text>("MovieTitle", g.PlayPage.transform);
        g.movieBar_Ctrl_One = Bar(g.PlayPage.transform);
        g.MovieGroup_Pos = Obj("MovieGroup_Pos", one).transform;
        g.MainMovieGroup_Trans = Obj("MainMovieGroup", g.MovieGroup_Pos).transform;
        g.MainButtonGroup_Trans = Obj("MainButtonGroup", one).transform;
        g.MainTitle_One = Add<Text>("MainTitle", one);
        // Both lists are left empty by this method.
        g.MoviePos_One = new List<Transform>();
        g.MainButton_One = new List<GameObject>();

        // Each array has one slot per column, filled at index q in the loop. The two lists get one
        // entry per column there, so each ends with three items.
        g.groupInfo = new GroupInfo[3];
        g.MovieGroup = new RectTransform[3];
        g.MainButtonGroup = new RectTransform[3];
        g.moviePos = new List<MoviePos>();
        g.slider_Ctrl = new Slider_Ctrl[3];
        g._avproClass = new AVProClass[3];
        g.movieBar_Ctrl = new MoiveBar_Ctrl[3];
        g.AVProMediaGroup = new Transform[3];
        g.mainButtonGroup = new List<MainButtonGroup>();
        g.UDValue = new int[3];
        StartCtrlUI ui = Add<StartCtrlUI>("StartCtrlUI", root);
        ui.gg = new GridLayoutGroup[3];
        // The one-column button group gets its own grid, apart from the three grids in gg.
        ui.gg_one = g.MainButtonGroup_Trans.gameObject.AddComponent<GridLayoutGroup>();
        for (int q = 0; q < 3; q++)
        {
            Transform column = Obj("Column" + q, g.ThreeMod_Obj.transform).transform;
            GroupInfo info = new GroupInfo();
            info.mainPlayer = Add<DisplayUGUI>("mainPlayer", column);
            info.mainPlayer._mediaPlayer = g.mm;
            info.PlayPage = Page(column);
            info.Player_Btn = Obj("Player_Btn", info.PlayPage.transform);
            info.Pause_Btn = Obj("Pause_Btn", info.PlayPage.transform);
            info.PlayMovieName = Add<Text>("PlayMovieName", info.PlayPage.transform);
            g.groupInfo[q] = info;
            g.movieBar_Ctrl[q] = Bar(info.PlayPage.transform);
            g.MovieGroup[q] = Obj("MovieGroup", column).transform;
            g.MainButtonGroup[q] = Obj("MainButtonGroup", column).transform;
            ui.gg[q] = g.MainButtonGroup[q].gameObject.AddComponent<GridLayoutGroup>();
            g.moviePos.Add(new MoviePos());
            g.mainButtonGroup.Add(new MainButtonGroup());
            g._avproClass[q] = new AVProClass();
            // The players are kept outside the columns, so a rebuild finds them in either layout.
            g.AVProMediaGroup[q] = Obj("AVProMediaGroup" + q, root).transform;
            // The slider object sits in the column, with its Slider component on the same object
            // and MovieGroups pointing at that column's movie group.
            g.slider_Ctrl[q] = Add<Slider_Ctrl>("Slider", column);
            g.slider_Ctrl[q].me = g.slider_Ctrl[q].gameObject.AddComponent<Slider>();
            g.slider_Ctrl[q].MovieGroups = g.MovieGroup[q];
        }

        // Added with no fields set.
        Add<MqttHelper>("MqttHelper", root);
        Add<WebServiceManager>("WebServiceManager", root);
        M_MainTitle_Ctrl title = Add<M_MainTitle_Ctrl>("M_MainTitle", root);
        title.MainTxt_Rext = Obj("MainTxt", title.transform).transform;
        title.R_Image = Obj("R_Image", title.transform).transform;
        title.L_Image = Obj("L_Image", title.transform).transform;
        title.M_Image = Obj("M_Image", title.transform).transform;
        // Main ignores the returned root.
        return root.gameObject;
    }

    /// <summary>
    /// The GameObject constructor already registers the object with the frame loop's world, so the
    /// object exists for the loop from here on. In this file parent is never null.
    /// </summary>
    private static GameObject Obj(string name, Transform parent)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent);
        return o;
    }

    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>A video card: child 0 the thumbnail, child 1 the title backing with two texts.</summary>
    private static GameObject Card(Transform parent)
    {
        // Child order matters here: Thumbnail is added first and Title second, and under Title,
        // After comes before Before.
        GameObject card = Obj("VideoImage", parent);
        card.AddComponent<ImageInfo>();
        card.AddComponent<Button>();
        Add<Image>("Thumbnail", card.transform);
        Transform titles = Add<Image>("Title", card.transform).transform;
        Add<Text>("After", titles);
        Add<Text>("Before", titles);
        return card;
    }

    /// <summary>A play page, closed until a card is clicked.</summary>
    private static GameObject Page(Transform parent)
    {
        GameObject page = Obj("PlayPage", parent);
        page.AddComponent<Image>();
        page.SetActive(false);
        return page;
    }

    private static MoiveBar_Ctrl Bar(Transform parent)
    {
        MoiveBar_Ctrl bar = Add<MoiveBar_Ctrl>("MovieBar", parent);
        bar.me = Obj("Handle", bar.transform);
        // The Slider goes on the bar object itself; the handle and the buffered area are separate
        // children.
        bar._videoSeekSlider = bar.gameObject.AddComponent<Slider>();
        bar._bufferedSliderRect = Obj("Buffered", bar.transform).transform;
        return bar;
    }
}
