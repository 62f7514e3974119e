/*
 * Keeps machine-specific settings in an XML file under Application.dataPath, exposed through one
 * lazily loaded static instance. The first read of Default runs Load, which creates the file from
 * the field initializers when it is missing. Load then deserializes the file and, in the editor,
 * writes it back. Later reads return the cached object, so edits to the file are not picked up
 * until the next run.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// 這個class用於儲存本機相關的設定資訊
/// Serializable用來標示這個class是可序列化的（方便寫入XML）
/// XmlRootAttribute用來標示這個class實例的root名稱
/// </summary>
[Serializable]
[XmlRootAttribute("LocalSetting")]
public class LocalSetting
{
    public Vector2 MainButtonSize = new Vector2(265.0f, 85.7f);
    public Vector2 MainButtonSize_One = new Vector2(370.0f, 115f);
    /// <summary>
    /// MqttHelper reads MqttServer when it creates its client, and WebServiceManager reads
    /// WebServiceUrl for its GET request.
    /// </summary>
    public string MqttServer = "tcp://203.0.113.20:1883";
    public string WebServiceUrl = "http://203.0.113.10:8288/dice/newstart";
    
    private const string XML_PATH = "localSetting.xml";
    private static LocalSetting _defaultInstance;
    // ------------------------------------------------------------------------
    // 利用static屬性確保LocalSetting只有一個實體：
    /// <summary>
    /// 取得LocalSetting唯一實例。
    /// 使用時，以LocalSetting.Default即可取得預設的實例。
    /// </summary>
    public static LocalSetting Default
    {
        get
        {
            // Only the first access touches the disk. A failed Load leaves _defaultInstance null,
            // so the next access tries again.
            if (_defaultInstance == null)
                _defaultInstance = Load();

            return _defaultInstance;
        }
    }
    // ------------------------------------------------------------------------
    // XML 檔案操作：

    /// <summary>
    /// 將LocalSetting的資料寫入XML檔。
    /// 檔案位置：Application.dataPath/localSetting.xml
    /// </summary>
    public void Save()
    {
        XmlSerializer xs = new XmlSerializer(typeof(LocalSetting));  // 記得是typeOF()
        string savePath = Path.Combine(Application.dataPath, XML_PATH);
        // 注意FileMode是Create
        using (FileStream fs = new FileStream(savePath, FileMode.Create))
        {
            xs.Serialize(fs, this);  // 降LocalSetting實體(this)序列化，並寫到fs的FileStream去
        }
    }

    /// <summary>
    /// 從XML檔載入LocalSetting資料。
    /// 若發生錯誤請檢查：
    /// - 是否存在localSetting.xml檔案
    /// - localSetting.xml是否正確格式
    /// </summary>
    /// <returns>一個包含了XML檔資訊的LocalSetting實體。</returns>
    private static LocalSetting Load()
    {
        LocalSetting loadSetting = null;

        // 不讀取StreamingAssets目錄，那使用Application.dataPath

        string savePath = Path.Combine(Application.dataPath, XML_PATH);
        if (File.Exists(savePath) == false)
        {
            // The defaults are written to disk first so that the FileMode.Open below always finds
            // a file.
            new LocalSetting().Save();
        }
        FileStream fs = new FileStream(savePath, FileMode.Open);  // 注意FileMode.Open
        XmlSerializer x = new XmlSerializer(typeof(LocalSetting));
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // With DTDs prohibited, a document containing one throws while being read. With a null
        // resolver, no external resource is fetched.
        readerSettings.DtdProcessing = DtdProcessing.Prohibit;
        readerSettings.XmlResolver = null;
        XmlReader reader = XmlReader.Create(fs, readerSettings);
        try
        {
            loadSetting = x.Deserialize(reader) as LocalSetting;  // 把xml轉回原本的class型態
        }
        finally
        {
            fs.Close();
        }

        // Elements absent from the file keep their initializer values after deserializing. Saving
        // again in the editor writes those fields into the file.
        if (Application.isEditor)
            loadSetting.Save(); // Save additional data 

        return loadSetting;
    }

    // ------------------------------------------------------------------------
    // Xml格式類別定義：

    [Serializable]
    public class Rectangle
    {
        public Rectangle() { }  // 要有沒有參數的空建構子，給XmlSerializer用。

        public Rectangle(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }
        
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
    // ------------------------------------------------------------------------

    public Rectangle WindowRectangle = new Rectangle( 0, 0, 3437, 1080);
}
