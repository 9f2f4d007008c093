/*
 * Routes every scene change through a loading scene that first checks for the expansion file.
 * Setting Level stores the target scene and loads the loading scene. That scene's Start shows an
 * alert when no expansion path exists, starts a download when the main file is missing, and
 * otherwise loads the stored scene, falling back to the menu. The flags and the target are static,
 * so they survive scene loads.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour {
    public const string LevelMenu = "_scn_menu_02";
    public const string LevelLoading = "_scn_loading";

    public GameObject AlertPanel;
    public GameObject DownloadingPanel;
    private string _expansionPath;
    private bool _levelLoading;
    private static bool _SDfailed;
    private static bool _expansionLoaded;
    private static bool _downloadingExpansion;
    private static string _level;

    public static string Level {
        set
        {
            _level = value;
            if (_level == LevelMenu)
            {
                Menu.StartHalfway = true;
            }
            Application.LoadLevel(LevelLoading);
        }
    }

    void Start()
    {
        if (!_expansionLoaded)
        {
            _expansionPath = GooglePlayDownloader.GetExpansionFilePath();
            if (_expansionPath == null)
            {
                AlertPanel.SetActive(true);
                _SDfailed = true;
                return;
            }
            string mainPath = GooglePlayDownloader.GetMainOBBPath(_expansionPath);
            if (mainPath == null)
            {
                DownloadingPanel.SetActive(true);
                GooglePlayDownloader.FetchOBB();
                return;
            }
            else
                _expansionLoaded = true;
        }
        if (string.IsNullOrEmpty(_level))
            _level = LevelMenu;
		DataManager.RefreshAllData();
        Application.LoadLevel(_level);
        _levelLoading = true;
    }

    void Update()
    {
        // Polling stops once a load has begun, or after the path lookup failed and left
        // _expansionPath null.
        if (_levelLoading || _SDfailed)
            return;
        string mainPath = GooglePlayDownloader.GetMainOBBPath(_expansionPath);
        if (mainPath != null)
            Application.LoadLevel(Application.loadedLevel);
    }

}
