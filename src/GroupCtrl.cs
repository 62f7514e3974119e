/*
 * Builds and drives a video browser with two layouts: a single horizontal card strip with one
 * shared player, and three vertical panels that each have their own player. initialization copies
 * the group and media lists from MqttHelper.instance into D_Info, then starts LoadInfo. LoadInfo
 * creates the main buttons and card containers for both layouts and one MediaPlayer per card per
 * panel, downloading each thumbnail in turn. JsonLoading stays set from the start of
 * initialization until LoadInfo ends, and blocks a second rebuild and both layout switches
 * meanwhile. IsOnMod picks which layout the button handlers act on, and each card's ImageInfo lets
 * ClickMovie find its player, title and background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.Events;
using RenderHeads.Media.AVProVideo;

public class GroupCtrl : MonoBehaviour
{
    /// <summary>
    /// Set to this component in Start, so it is null until the first Start has run.
    /// </summary>
    public static GroupCtrl instance;

    [Header("共用物件")]
    public GameObject OneMod_Obj;
    public GameObject ThreeMod_Obj;
    public GameObject MediaPlayer_Pre;
    public GameObject UguiVideo_Pre;
    public GameObject VideoImage_Pre;
    public GameObject VideoImage_Pre_One;
    public GameObject MainButton_Pre;
    public GameObject MovieGroup_Pre;
    public GameObject Loading_Obj;
    /// <summary>
    /// True while the single-strip layout is active; ChangeMod_One sets it, ChangeMod clears it,
    /// and every handler below branches on it.
    /// </summary>
    public bool IsOnMod;
    public Font MainButton_Font;
    public Color32 TxtColor_Click;
    public Color32 TxtColor_Idel;
    public Sprite TextImage_Click;
    public Sprite TextImage_Idel;
    /// <summary>
    /// Indexed by the style index s, which cycles 0, 1, 2, so at least three sprites are needed;
    /// both PlayerPageBGImage arrays are indexed by the same value in ClickMovie.
    /// </summary>
    public Sprite[] MovieImage_LeftImage;
    public Sprite[] PlayerPageBGImage;
    public Sprite[] PlayerPageBGImage_One;
    /// <summary>
    /// Set for the whole rebuild; while true, Startinitialization, ChangeMod and ChangeMod_One do
    /// nothing.
    /// </summary>
    public bool JsonLoading= false;

    [Header("單人模式")]
    public DisplayUGUI mainMovie;
    public GameObject PlayPage;
    public GameObject Play_Btn;
    public GameObject Pause_Btn;
    public RectTransform MovieGroup_Pos;
    /// <summary>
    /// One card container per data group for the single layout, in group order; OneModCheck leaves
    /// only the selected one active.
    /// </summary>
    public List<Transform> MoviePos_One;
    public Transform MainButtonGroup_Trans;
    public Transform MainMovieGroup_Trans;
    public MoiveBar_Ctrl movieBar_Ctrl_One;
    /// <summary>
    /// One main button per data group for the single layout, so a button's index equals its group
    /// index.
    /// </summary>
    public List<GameObject> MainButton_One;
    public Text MovieTitle_One;
    public Text MainTitle_One;

    [Header("三人模式")]
    public GroupInfo[] groupInfo;
    public RectTransform[] MovieGroup;
    public RectTransform[] MainButtonGroup;
    /// <summary>
    /// Per panel, Group_pos holds one card container per data group, in the same order as that
    /// panel's buttons in mainButtonGroup.
    /// </summary>
    public List<MoviePos> moviePos;
    public PlayerAvPro[] AvPro_Pos;
    public Slider_Ctrl[] slider_Ctrl;
    public DataInfo D_Info;
    /// <summary>
    /// Per panel, avproGroup[group]._media[card] holds one MediaPlayer per card, indexed like the
    /// ImageInfo m and i of the cards.
    /// </summary>
    public AVProClass[] _avproClass;
    public MoiveBar_Ctrl[] movieBar_Ctrl;
    public Transform[] AVProMediaGroup;
    public Transform[] Images_Trans;
    public List<MainButtonGroup> mainButtonGroup;
    /// <summary>
    /// Per panel, the card count of the group on show; Next_Btn stops scrolling at (count - 1) *
    /// 290.
    /// </summary>
    public int[] UDValue;

    public MediaPlayer mm;
    /// <summary>
    /// Card count of the group shown in the single layout, used by Next_Btn as its scroll limit.
    /// </summary>
    private int maxValue;
    private void Start()
    {
        mm.m_AutoOpen = false;
        // The loading overlay stays up until LoadInfo hides it at the end of a build.
        Loading_Obj.SetActive(true);
        instance = this;
    }

    public void Startinitialization()
    {
        // A call made while a build is running does nothing, because initialization checks
        // JsonLoading first.
        StartCoroutine(initialization());
    }

    IEnumerator initialization()
    {

        if (!JsonLoading)
        {
            JsonLoading = true;
            // Destroy is deferred to the end of the frame, so the wait lets the old objects go
            // before the lists are filled again.
            DestroyAll();
            yield return new WaitForEndOfFrame();
            int s = 0;
            MqttHelper mqtt = MqttHelper.instance;
            D_Info = new DataInfo();
            D_Info.J_Info = new JsonInfo[mqtt.list.Datas.Count];

            // Each panel gets a MoiveValue slot and an empty AvProGroup per data group, so
            // LoadInfo can index avproGroup[i] directly.
            for (int q = 0; q < 3; q++)
            {
                slider_Ctrl[q].MoiveValue = new int[mqtt.list.Datas.Count];
                for (int w = 0; w < mqtt.list.Datas.Count; w++)
                {
                    _avproClass[q].avproGroup.Add(new AvProGroup());
                }
            }
            yield return new WaitForSeconds(0.1f);
            for (int i = 0; i < mqtt.list.Datas.Count; i++)
            {
                // J_Info is a new array at this point, so each slot is null and gets a fresh
                // JsonInfo.
                if (D_Info.J_Info[i] == null)
                {
                    D_Info.J_Info[i] = new JsonInfo();
                }
                s = mqtt.list.Datas[i].medias.Count;
                D_Info.J_Info[i].Main = mqtt.list.Datas[i].Main;
                for (int j = 0; j < s; j++)
                {
                    D_Info.J_Info[i].M_Class.Add(new Movie_Class());
                    D_Info.J_Info[i].M_Class[j].title = mqtt.list.Datas[i].medias[j].title;
                    D_Info.J_Info[i].M_Class[j].ImagePath = mqtt.list.Datas[i].medias[j].thumbnail;
                    D_Info.J_Info[i].M_Class[j].urlPath = mqtt.list.Datas[i].medias[j].url;
                }
            }
            D_Info.Title = mqtt.list.Title;
            // LoadInfo is started but not awaited; it clears JsonLoading itself when it finishes.
            yield return new WaitForSeconds(1);
            StartCoroutine(LoadInfo());
        }

    }
    IEnumerator LoadInfo()
    {
        MainTitle_One.text = D_Info.Title;
        for (int i = 0; i < D_Info.J_Info.Length; i++)
        {
            // Single-layout cards sit 910 apart, restarting at -910 for each group: cards 0, 1, 2
            // land at -910, 0 and 910.
            int xx = -910;
            GameObject MainButton = Instantiate(MainButton_Pre, MainButtonGroup_Trans);
            GameObject movieGroup_One = Instantiate(MovieGroup_Pre, MainMovieGroup_Trans);
            movieGroup_One.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            MainButton_One.Add(MainButton);
            MainButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(195, 60);
            // Each pass marks the first button as selected again, so group 0 starts highlighted.
            MainButton_One[0].GetComponent<Image>().sprite = TextImage_Click;
            MainButton_One[0].GetComponentInChildren<Text>().color = TxtColor_Click;
            MainButton.GetComponentInChildren<Text>().text = D_Info.J_Info[i].Main;
            MoviePos_One.Add(movieGroup_One.GetComponent<RectTransform>());
            // Only group 0's cards start visible.
            if (i != 0)
            {
                movieGroup_One.gameObject.SetActive(false);
            }
            // The copy gives each listener its own index; a captured for-loop variable is one
            // variable shared by all iterations.
            int _m = i;
            // In the single layout the group index is passed as both Num and a.
            MainButton.GetComponent<Button>().onClick.AddListener(delegate { MainButtonEvent(_m, _m, 0); });
            Text MainText = MainButton.GetComponentInChildren<Text>();
            MainText.text = D_Info.J_Info[i].Main;
            MainText.fontSize = 48;
            int s = 0;
            for (int j = 0; j < D_Info.J_Info[i].M_Class.Count; j++)
            {
                GameObject Video_Image = Instantiate(VideoImage_Pre_One, MoviePos_One[i]);
                ImageInfo Video_Image_Info = Video_Image.GetComponentInChildren<ImageInfo>();
                Video_Image_Info.i = j;
                Video_Image_Info.m = i;
                Video_Image_Info.s = s;
                Transform Video_Image_TxtImage = Video_Image.transform.GetChild(1);
                Video_Image_TxtImage.GetComponent<Image>().sprite = MovieImage_LeftImage[s];
                // s cycles 0, 1, 2, 0, ...: five cards get styles 0, 1, 2, 0, 1.
                if (s <= 1) { s++; } else { s = 0; }
                Video_Image.GetComponent<RectTransform>().anchoredPosition = new Vector3(xx, 2);
                // The title is split at an underscore: "AB_CD" puts "AB" in child 1 and "CD" in
                // child 0. Each underscore found overwrites both texts, so the last one decides,
                // and with none the prefab texts stay.
                for (int q = 0; q < D_Info.J_Info[i].M_Class[j].title.Length; q++)
                {
                    if (D_Info.J_Info[i].M_Class[j].title.Substring(q, 1) == "_")
                    {
                        Video_Image_TxtImage.GetChild(1).GetComponent<Text>().text = D_Info.J_Info[i].M_Class[j].title.Substring(0, q);
                        Video_Image_TxtImage.GetChild(0).GetComponent<Text>().text = D_Info.J_Info[i].M_Class[j].title.Substring(q+1, D_Info.J_Info[i].M_Class[j].title.Length-q-1);
                    }
                }
                xx += 910;
                // Thumbnails download one at a time; the coroutine waits on each before building
                // the next card.
                WWW web_Image = new WWW(D_Info.J_Info[i].M_Class[j].ImagePath); 
                yield return web_Image;
                Texture2D picture = web_Image.texture;
                web_Image.Dispose();
                // A failed download leaves no texture; the card then keeps its image and the build
                // goes on.
                if (picture != null)
                {
                    Sprite sp = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.8f, 0.8f), 100f);
                    Video_Image.transform.GetChild(0).GetComponent<Image>().sprite = sp;
                }
                // Single-layout cards always use panel 0's players.
                Video_Image.GetComponentInChildren<Button>().onClick.AddListener(delegate { ClickMovie(0); });
            }
        }
        // The single layout opens on group 0, so its card count is the first scroll limit.
        maxValue= D_Info.J_Info[0].M_Class.Count;
        M_MainTitle_Ctrl.instance.CtrlTitleBG();
        yield return new WaitForSeconds(0.1f);
        // Extra panel height from group 0's card count: four cards give 3 * 290 = 870, so the
        // panel is 870 + 870 = 1740 tall.
        int CtrImage_Y = (D_Info.J_Info[0].M_Class.Count - 1) * 290;
        for (int q = 0; q < 3; q++)
        {
            for (int i = 0; i < D_Info.J_Info.Length; i++)
            {
                GameObject mainButton = Instantiate(MainButton_Pre,MainButtonGroup[q]);
                mainButtonGroup[q]._button.Add(mainButton);
                mainButton.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                int _q = q;
                int _i = i;
                // Card count minus one, passed so MainButtonEvent can size the panel for this
                // group.
                int _w = D_Info.J_Info[i].M_Class.Count - 1;
                mainButton.GetComponent<Button>().onClick.AddListener(delegate { MainButtonEvent(_q, _i, _w); });
                Text mainFont = mainButton.GetComponentInChildren<Text>();
                mainFont.text = D_Info.J_Info[i].Main;
                mainButtonGroup[q]._button[0].GetComponent<Image>().sprite = TextImage_Click;
                mainButtonGroup[q]._button[0].transform.GetComponentInChildren<Text>().color = TxtColor_Click;
                mainFont.fontSize = 34;
                GameObject movieGroup = Instantiate(MovieGroup_Pre, MovieGroup[q]);
                // Half a card step per extra card: three cards give 145 * 2 = 290.
                int yy_m = 145* (D_Info.J_Info[i].M_Class.Count - 1);
                movieGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, yy_m);
                moviePos[q].Group_pos.Add(movieGroup.GetComponent<RectTransform>());
                // Slider_Ctrl scrolls by NowMainValue, which is taken from group 0's entry after
                // the panel is built.
                slider_Ctrl[q].MoiveValue[i] = (D_Info.J_Info[i].M_Class.Count - 1);
                if (i != 0)
                {
                    movieGroup.SetActive(false);
                }
                int yy = 0;
                int s = 0;
                for (int j = 0; j < D_Info.J_Info[i].M_Class.Count; j++)
                {
                    // Cards stack downward 290 apart: 0, -290, -580, and so on.
                    GameObject Video_Image = Instantiate(VideoImage_Pre);
                    // One MediaPlayer per card, opened from the card's URL during the build
                    // without starting playback.
                    GameObject _MediaPlayer = Instantiate(MediaPlayer_Pre);
                    Video_Image.transform.SetParent(moviePos[q].Group_pos[i]);
                    _MediaPlayer.transform.SetParent(AVProMediaGroup[q]);
                    ImageInfo Video_Image_Info = Video_Image.GetComponentInChildren<ImageInfo>();
                    Video_Image_Info.i = j;
                    Video_Image_Info.m = i;
                    Video_Image_Info.s = s;
                    Transform Video_Image_TxtImage = Video_Image.transform.GetChild(1);
                    Video_Image_TxtImage.GetComponent<Image>().sprite = MovieImage_LeftImage[s];
                    if (s <= 1) { s++; } else { s = 0; }
                    for (int w = 0; w < D_Info.J_Info[i].M_Class[j].title.Length; w++)
                    {
                        if (D_Info.J_Info[i].M_Class[j].title.Substring(w, 1) == "_")
                        {
                            Video_Image_TxtImage.GetChild(1).GetComponent<Text>().text = D_Info.J_Info[i].M_Class[j].title.Substring(0, w);
                            Video_Image_TxtImage.GetChild(0).GetComponent<Text>().text = D_Info.J_Info[i].M_Class[j].title.Substring(w + 1, D_Info.J_Info[i].M_Class[j].title.Length - w - 1);
                        }
                    }
                    Video_Image.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, yy);
                    yy -= 290;
                    MediaPlayer _media = _MediaPlayer.GetComponent<MediaPlayer>();
                    _avproClass[q].avproGroup[i]._media.Add(_media);
                    _media.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, D_Info.J_Info[i].M_Class[j].urlPath, false);
                    _media.m_AutoOpen = true;
                    WWW web_Image = new WWW(D_Info.J_Info[i].M_Class[j].ImagePath);
                    yield return web_Image;
                    Texture2D picture = web_Image.texture;
                    web_Image.Dispose();
                    if (picture != null)
                    {
                        Sprite sp = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.8f, 0.8f), 100f);
                        Video_Image.transform.GetChild(0).GetComponent<Image>().sprite = sp;
                    }
                    // Three-panel cards pass their panel index so ClickMovie picks that panel's
                    // players.
                    Video_Image.GetComponentInChildren<Button>().onClick.AddListener(delegate { ClickMovie(_q); });
                }
            }
            // Once a panel is built, its player, slider value and scroll limit all start on group
            // 0, card 0.
            groupInfo[q].mainPlayer._mediaPlayer=_avproClass[q].avproGroup[0]._media[0];
            slider_Ctrl[q].NowMainValue = slider_Ctrl[q].MoiveValue[0];
            UDValue[q] = D_Info.J_Info[0].M_Class.Count;
            MovieGroup[q].sizeDelta = new Vector2(550, 870 + CtrImage_Y);
        }
        // The single layout's player starts on panel 0's first MediaPlayer, so both layouts work
        // on panel 0's players.
        mainMovie._mediaPlayer = _avproClass[0].avproGroup[0]._media[0];
        yield return new WaitForSeconds(0.1f);
        // Clearing JsonLoading allows rebuilds and layout switches again.
        Loading_Obj.SetActive(false);
        JsonLoading = false;
    }

    /// <summary>
    /// Handles a group button. In the three-panel layout Num is the panel, a the group and w its
    /// card count minus one; in the single layout the call goes to OneModCheck.
    /// </summary>
    public void MainButtonEvent(int Num,int a,int w)
    {
        if (IsOnMod) { OneModCheck(Num, a); }
        else
        {
            for (int i = 0; i < mainButtonGroup[Num]._button.Count; i++)
            {
                mainButtonGroup[Num]._button[i].GetComponent<Image>().sprite = TextImage_Idel;
                mainButtonGroup[Num]._button[i].GetComponentInChildren<Text>().color = TxtColor_Idel;
            }
            mainButtonGroup[Num]._button[a].GetComponent<Image>().sprite = TextImage_Click;
            mainButtonGroup[Num]._button[a].GetComponentInChildren<Text>().color = TxtColor_Click;
            // Panel height grows 290 per extra card: w = 3 gives 870 + 870 = 1740; the scroll
            // position goes back to the top.
            MovieGroup[Num].sizeDelta = new Vector2(550, 870 + w * 290);
            MovieGroup[Num].anchoredPosition = Vector2.zero;
            UDValue[Num]= D_Info.J_Info[a].M_Class.Count;
            // All of the panel's groups are hidden first, then only group a is shown.
            SliderOffAllBool(Num,a);
            moviePos[Num].Group_pos[a].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates every group container of panel Num.
    /// </summary>
    public void SliderOffAllBool(int Num,int a)
    {
        for (int i = 0; i < moviePos[Num].Group_pos.Count; i++)
        {
            moviePos[Num].Group_pos[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Single-layout counterpart: Num picks the group whose cards are shown and whose card count
    /// becomes the scroll limit, a the button to highlight; MainButtonEvent passes the same index
    /// for both.
    /// </summary>
    public void OneModCheck(int Num,int a)
    {
        maxValue = D_Info.J_Info[Num].M_Class.Count;
        for (int i = 0; i < MainButton_One.Count; i++)
        {
            MainButton_One[i].GetComponent<Image>().sprite = TextImage_Idel;
            MainButton_One[i].GetComponentInChildren<Text>().color = TxtColor_Idel;
        }
        MainButton_One[a].GetComponent<Image>().sprite = TextImage_Click;
        MainButton_One[a].GetComponentInChildren<Text>().color = TxtColor_Click;
        for (int i = 0; i < MoviePos_One.Count; i++)
        {
            MoviePos_One[i].gameObject.SetActive(false);
        }
        MoviePos_One[Num].gameObject.SetActive(true);
        MovieGroup_Pos.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Opens the clicked card in the play page. The card is found from the event system's selected
    /// object, so this must run from a card button click; ImageInfo m and i pick the MediaPlayer
    /// and s the background.
    /// </summary>
    public void ClickMovie(int Num) {
        if (IsOnMod)
        {
            ImageInfo Image_Info = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<ImageInfo>();
            mainMovie._mediaPlayer = _avproClass[Num].avproGroup[Image_Info.m]._media[Image_Info.i];
            PlayPage.GetComponent<Image>().sprite = PlayerPageBGImage_One[Image_Info.s];
            // The shown title gets a fixed suffix and loses every underscore: "AB_CD" becomes
            // "ABCD" followed by the suffix.
            MovieTitle_One.text = (D_Info.J_Info[Image_Info.m].M_Class[Image_Info.i].title + "紀錄片").Replace("_", string.Empty);
            movieBar_Ctrl_One.PlayingPlayer = mainMovie._mediaPlayer;
            PlayPage.SetActive(true);
            // The page opens with its play button visible; PlayerMovie hides it.
            Play_Btn.SetActive(true);
        }
        else
        {
            ImageInfo Image_Info = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<ImageInfo>();
            groupInfo[Num].mainPlayer._mediaPlayer = _avproClass[Num].avproGroup[Image_Info.m]._media[Image_Info.i];
            groupInfo[Num].PlayPage.GetComponent<Image>().sprite = PlayerPageBGImage[Image_Info.s];
            groupInfo[Num].PlayMovieName.text = (D_Info.J_Info[Image_Info.m].M_Class[Image_Info.i].title + "紀錄片").Replace("_", string.Empty);
            movieBar_Ctrl[Num].PlayingPlayer = groupInfo[Num].mainPlayer._mediaPlayer;
            Debug.Log(Num);
            groupInfo[Num].PlayPage.SetActive(true);
            groupInfo[Num].Player_Btn.SetActive(true);
        }
    }

    /// <summary>
    /// Single layout: moves the strip left 910 while x &gt; (maxValue - 3) * -910; with five cards
    /// it stops at -1820, putting cards 2 to 4 in the -910 to 910 slots. Three-panel layout: moves
    /// up 290 until (UDValue - 1) * 290, for example 870 with four cards.
    /// </summary>
    public void Next_Btn(int Num) {
        if (IsOnMod)
        {
            if (MovieGroup_Pos.anchoredPosition.x > (maxValue - 3) * -910)
            {
                MovieGroup_Pos.anchoredPosition -= new Vector2(910, 0);
            }
        }
        else
        {
            if (MovieGroup[Num].anchoredPosition.y < (UDValue[Num] - 1)*290)
            {
                MovieGroup[Num].anchoredPosition += new Vector2(0, 290);
            }
        }
    }
    /// <summary>
    /// Steps back toward 0; testing against -1 and 1 rather than 0 stops it at the start even when
    /// the position sits slightly off zero.
    /// </summary>
    public void Back_Btn(int Num) {
        if (IsOnMod)
        {
            if (MovieGroup_Pos.anchoredPosition.x < -1)
            {
                MovieGroup_Pos.anchoredPosition += new Vector2(910, 0);
            }
        }
        else
        {
            if (MovieGroup[Num].anchoredPosition.y > 1)
            {
                MovieGroup[Num].anchoredPosition -= new Vector2(0, 290);
            }
        }
    }
    /// <summary>
    /// Switches to the three-panel layout; each panel's play page closes and its current player is
    /// rewound and stopped. Does nothing during a build.
    /// </summary>
    public void ChangeMod()
    {
        if (!JsonLoading)
        {
            IsOnMod = false;
            OneMod_Obj.SetActive(false);
            ThreeMod_Obj.SetActive(true);
            MovieGroup_Pos.anchoredPosition = Vector2.zero;
            for (int i = 0; i < 3; i++)
            {
                groupInfo[i].PlayPage.SetActive(false);
                groupInfo[i].mainPlayer._mediaPlayer.Control.Seek(0f);
                groupInfo[i].mainPlayer._mediaPlayer.Control.Stop();
            }
        }

    }
    /// <summary>
    /// Switches to the single layout, closing its play page and stopping and rewinding the shared
    /// player. Does nothing during a build.
    /// </summary>
    public void ChangeMod_One()
    {
        if (!JsonLoading)
        {
            IsOnMod = true;
            OneMod_Obj.SetActive(true);
            ThreeMod_Obj.SetActive(false);
            PlayPage.SetActive(false);
            mainMovie._mediaPlayer.Control.Stop();
            mainMovie._mediaPlayer.Control.Seek(0f);
        }

    }

    /// <summary>
    /// The play button stays hidden while playing; PauseMovie shows it again.
    /// </summary>
    public void PlayerMovie(int Num)
    {
        if (IsOnMod)
        {
            mainMovie._mediaPlayer.Control.Play();
            Play_Btn.SetActive(false);
        }
        else
        {
            groupInfo[Num].mainPlayer._mediaPlayer.Control.Play();
            groupInfo[Num].Player_Btn.SetActive(false);
        }
    }
    public void PauseMovie(int Num)
    {
        if (IsOnMod)
        {
            mainMovie._mediaPlayer.Control.Pause();
            Play_Btn.SetActive(true);
        }
        else
        {
            groupInfo[Num].mainPlayer._mediaPlayer.Control.Pause();
            groupInfo[Num].Player_Btn.SetActive(true);
        }
    }

    /// <summary>
    /// Stops and rewinds the player, then closes the play page, for the single layout or for panel
    /// Num.
    /// </summary>
    public void Exit_Btn(int Num)
    {
        if (IsOnMod)
        {
            mainMovie._mediaPlayer.Control.Stop();
            mainMovie._mediaPlayer.Control.Seek(0f);
            PlayPage.SetActive(false);
        }
        else
        {
            groupInfo[Num].mainPlayer._mediaPlayer.Control.Stop();
            groupInfo[Num].mainPlayer._mediaPlayer.Control.Seek(0f);
            groupInfo[Num].PlayPage.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the buttons and card containers of both layouts and every object tagged "AVPro
    /// Media", then empties the lists so new indices start at 0. The loops expect three panels.
    /// </summary>
    public void DestroyAll()
    {
        Loading_Obj.SetActive(true);
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < mainButtonGroup[i]._button.Count; j++)
            {
                Destroy(mainButtonGroup[i]._button[j].gameObject);
            }
        }
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < moviePos[i].Group_pos.Count; j++)
            {
                Destroy(moviePos[i].Group_pos[j].gameObject);
            }
        }
        GameObject[] objs = GameObject.FindGameObjectsWithTag("AVPro Media");
        foreach (GameObject g in objs)
        {
            Destroy(g.gameObject);
        }
        for (int i = 0; i < MoviePos_One.Count; i++)
        {
            Destroy(MoviePos_One[i].gameObject);
        }
        for (int i = 0; i < MainButton_One.Count; i++)
        {
            Destroy(MainButton_One[i].gameObject);
        }
        MoviePos_One.Clear();
        MainButton_One.Clear();
        mainButtonGroup[0]._button.Clear();
        mainButtonGroup[1]._button.Clear();
        mainButtonGroup[2]._button.Clear();
        moviePos[0].Group_pos.Clear();
        moviePos[1].Group_pos.Clear();
        moviePos[2].Group_pos.Clear();
        _avproClass[0].avproGroup.Clear();
        _avproClass[1].avproGroup.Clear();
        _avproClass[2].avproGroup.Clear();
    }
}

/// <summary>
/// Per-card indices set by LoadInfo: m is the group, i the card within it and s the style index,
/// read back by ClickMovie.
/// </summary>
public class ImageInfo : MonoBehaviour
{
    public int m;
    public int i;
    public int s;
}
