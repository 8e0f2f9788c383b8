/*
 * First behaviour of the game. Start forces landscape mode, lowers the resolution on large
 * screens, registers all ODX types into a new database, and makes a first attempt to load the base
 * URL. Update retries that load each frame while BASE_URL is empty. Once it is set, Update runs a
 * one-time setup: it pushes the first scenes, sets the frame rate, and indexes sound clips and
 * data text assets by number. OnGUI draws an error message only after loading has reported
 * completion without producing a URL.
 */
using UnityEngine;

using System;

using Client.CommandRendering;
using Client.Loader;
using Client.Rendering;
using Common.Helper;
using Message.I18N;
using Message;
using Message.Ressource;
using Player;
using Player.Map;

using Canvas;

using Common.Geom;
using Common.ODX;
using UnityEngine;

using OutGameGUI;

using Controls;

using Loader;
using Common.Interface;
using InGameGUI;
using Client;

using InGameDebug;

public class SPageStart : MonoBehaviour
{
    public GUISkin GUISkinMain;
    public Texture2D Logo;
    public Texture2D TapjoyLogo;
    
    private bool m_IsInitDone = false;

    private TLoadStepLoadBaseUrl m_LoadStepLoadBaseUrl = null;
    private ILog m_Logger = null;

    private bool m_IsError = false;
    private string m_Error = null;

    void Start()
    {
        // Screen
        Screen.orientation = ScreenOrientation.Landscape;

        if (Screen.width > 1024 && Screen.height > 600)
        {
            // Width becomes 960 and height keeps the aspect ratio: 1920x1080 gives 960*1080/1920 =
            // 540.
            Screen.SetResolution(960, 960 * Screen.height / Screen.width, true);
        }

        m_Logger = TLoggerUnity.GetSingleton();

        TODXDatabase odxDatabase = new TODXDatabase();
        TODX odx = new TODX(odxDatabase, m_Logger);
        Common.RegisterCommon.RegisterAll(odx);
        Message.RegisterMessage.RegisterAll(odx);
        Client.RegisterClient.RegisterAll(odx);
		UnitTemplate.RegisterUnitTemplate.RegisterAll(odx);
        UnitTemplate.RegisterUnitTemplate.CreateGlobalObjects(odx);
		Player.RegisterPlayer.RegisterAll(odx);

        m_LoadStepLoadBaseUrl = new TLoadStepLoadBaseUrl();
        string errorMessage;
        // The result and error of this first attempt are ignored; Update repeats the load while
        // BASE_URL stays empty.
        m_LoadStepLoadBaseUrl.Load(m_Logger, out errorMessage);

        TAbstractSceneLoading.TapjoyLogo = TapjoyLogo;
    }

    void OnGUI()
    {
        if (m_IsError)
        {
            GUI.skin = GUISkinMain;

            if (m_Error != null)
            {
                THelperGUI.Label(THelperRect.FullWindow, m_Error, "WhiteText");
            }
            else
            {
                THelperGUI.Label(THelperRect.FullWindow, "Server is unreachable. Please check your Internet connection or try again later.", "WhiteText");
            }
        }
    }

    void Update()
    {
        if (TLoaderSingleton.BASE_URL == string.Empty)
        {
            string errorMessage;
            bool result = m_LoadStepLoadBaseUrl.Load(m_Logger, out errorMessage);
            // An error is shown only when Load returns true yet BASE_URL is still empty; a false
            // result just leads to another attempt next frame.
            if (result && TLoaderSingleton.BASE_URL == string.Empty)
            {
                m_IsError = true;
                m_Error = errorMessage;
            }
        }
        else if (! m_IsInitDone)
        {
            // The flag makes the rest of this branch run once.
            m_IsInitDone = true;

            TScene.PushScene(new TSceneMessage("Floor Scene"));
            TScene.PushScene(new TSceneLogo(Logo));
            
            Application.targetFrameRate = 60;

            // Sounds
            object[] audioClips = Resources.LoadAll("Sounds", typeof(AudioClip));
            foreach (AudioClip audioClip in audioClips)
            {
                // The sound id is the number after the first five characters of the clip name, so
                // "Sound42" gives 42. A later clip with the same id replaces the earlier one, and
                // a name without a number there makes Int32.Parse throw.
                int soundId = Int32.Parse(audioClip.name.Substring(5));
                TSoundEngineUnity.DicoIdToAudioClip[soundId] = audioClip;
            }

            // Common data
            TLoaderSingleton.TextAssetCommonList.Add(Resources.Load("Data/Main", typeof(TextAsset)) as TextAsset);
            TLoaderSingleton.TextAssetCommonList.Add(Resources.Load("Data/Maps", typeof(TextAsset)) as TextAsset);
            TLoaderSingleton.TextAssetCommonList.Add(Resources.Load("Data/Scenery", typeof(TextAsset)) as TextAsset);

            // UnitType data
            // Parse all text assets
            object[] textAssets = Resources.LoadAll("Data", typeof(TextAsset));
            foreach (TextAsset textAsset in textAssets)
            {
                if (textAsset.name.StartsWith("UnitTypeVer"))
                {
                    // The version is the number between the 11-character "UnitTypeVer" prefix and
                    // the first dot, so "UnitTypeVer12.x" gives 12. A later asset with the same
                    // version replaces the earlier one.
                    int version = Int32.Parse(textAsset.name.Split('.')[0].Substring(11));
                    TUnitTypeLoaderUnity.TextAssetUnitTypeDico[version] = textAsset;
                }
            }
        }
    }
}
