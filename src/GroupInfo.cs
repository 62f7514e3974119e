/*
 * Plain serializable data holders used across the program. One set mirrors the JSON class list as
 * it arrives: ClassData holds Class_Info entries, and each Class_Info holds Media_Info entries.
 * DataInfo, JsonInfo and Movie_Class hold the same tree under other field names. Mode_Info carries
 * the layout switch. The remaining classes wrap lists of Unity transforms, players and buttons so
 * they can be set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;

#region PlayVideo_Info

#region Group
[System.Serializable]
public class GroupInfo
{
    public DisplayUGUI mainPlayer;
    public GameObject PlayPage;
    public GameObject Player_Btn;
    public GameObject Pause_Btn;
    public Text PlayMovieName;
}

#endregion

#region Movie_Class

#region Json
//json
[System.Serializable]
public class DataInfo
{
    public string Title;
    /// <summary>
    /// The array starts with one slot, and that slot holds null until something assigns a JsonInfo
    /// into it.
    /// </summary>
    public JsonInfo[] J_Info = new JsonInfo[1];
}

[System.Serializable]
public class JsonInfo
{
    public string Main;
    public List<Movie_Class> M_Class = new List<Movie_Class>();
}

[System.Serializable]
public class Movie_Class
{
    public string title;
    public string ImagePath;
    public string urlPath;
}

/// <summary>
/// The list as it arrives over MQTT or from Video_Info.json; GroupCtrl copies it into DataInfo.
/// </summary>
[System.Serializable]
public class ClassData
{
    public string Title;
    /// <summary>
    /// Newtonsoft fills these by matching JSON keys to field names, so renaming Datas, medias,
    /// title, thumbnail or url makes those values come back empty.
    /// </summary>
    public List<Class_Info> Datas = new List<Class_Info>();
}

[System.Serializable]
public class Class_Info
{
    public string Main;
    public List<Media_Info> medias = new List<Media_Info>();
}

[System.Serializable]
public class Media_Info
{
    public string title;
    public string thumbnail;
    public string url;
}

/// <summary>
/// The control message: mode "0" is one screen, "1" three columns.
/// </summary>
[System.Serializable]
public class Mode_Info
{
    public string mode;
}
#endregion

#region Video_pos
[System.Serializable]
public class MoviePos
{
    public List<Transform> Group_pos = new List<Transform>();
}
#endregion
#endregion

#region Player

[System.Serializable]
public class PlayerAvPro
{
    public Transform[] AvProMedia;
}
#endregion

#region AVPro
[System.Serializable]
public class AVProClass
{
    public List<AvProGroup> avproGroup = new List<AvProGroup>();
}

[System.Serializable]
public class AvProGroup
{
    /// <summary>
    /// Each AvProGroup is one group of AVPro MediaPlayer components, so avproGroup is a list of
    /// such groups.
    /// </summary>
    public List<MediaPlayer> _media = new List<MediaPlayer>();
}
#endregion

#region MainBtn
[System.Serializable]
public class MainButtonGroup
{
    public List<GameObject> _button = new List<GameObject>();
}
#endregion

#endregion
