using UnityEngine;

using System;

using Canvas;

using Controls;

using Common.RealTime;
using Common.Helper;

using InGameGUI;

using InGameDebug;

using Player;

using Loader;

/// <summary>
/// Publishes itself and its fonts through static fields in Start. Once the base URL is known, each
/// OnGUI pass draws the current scene and an optional Giftiz button, runs the queued post-GUI
/// actions, then draws the debug panel. On application pause it shows a pause dialog and mutes
/// audio, and on resume it restores the earlier audio state. Any exception in OnGUI is logged or
/// printed instead of propagating.
/// </summary>
public class SGUIManagerScript : MonoBehaviour
{
    public GUISkin GUISkinMain;

    public Font Font;
    public Font FontSmall;
    /// <summary>
    /// These statics stay null until Start runs on this component.
    /// </summary>
    public static MonoBehaviour CurrentGUIManager;
    public static Font CurrentFont;
    public static Font CurrentFontSmall;

    public Texture2D m_textureInvisible;
    public Texture2D m_textureNaked;
    public Texture2D m_textureBadge;
    public Texture2D m_textureWarning;
    public GUIStyle m_styleButton;

    private TMessageDialog m_MessageDialog = null;
    /// <summary>
    /// Whether audio was already paused before the application paused, so resuming restores that
    /// state instead of always unpausing.
    /// </summary>
    private bool m_SoundWasPaused = false;

    void Start()
    {
        CurrentGUIManager = this;
        CurrentFont = Font;
        CurrentFontSmall = FontSmall;
    }

    void OnApplicationPause(bool pause)
    {
        // Pause handling is skipped entirely while BASE_URL is still empty.
        if (TLoaderSingleton.BASE_URL != string.Empty)
        {
            if (pause)
            {
                m_MessageDialog = new TMessageDialog(TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Game is Paused"), false);
                m_SoundWasPaused = AudioListener.pause;
                AudioListener.pause = true;
            }
            else if (m_MessageDialog != null)
            {
                AudioListener.pause = m_SoundWasPaused;
                m_MessageDialog.Close();
                m_MessageDialog = null;
            }
        }
    }

    void OnGUI()
    {
        if (TLoaderSingleton.BASE_URL != string.Empty)
        {
            try
            {
                GUI.skin = GUISkinMain;

                TPerf.Start("MainScript: OnGUI()");
                TPerf.Start("MainScript_0: OnGUI()");
                // Mouse
                THelperGUI.IsMouseOnGUI = false;

                if (TScene.CurrentScene != null)
                {
                    TScene.CurrentScene.OnGUI();

                    if (TScene.CurrentScene.AddGiftiz)
                    {
                        // The normal and pressed backgrounds both use the texture for the current
                        // Giftiz state.
                        m_styleButton.normal.background = GetGiftizButtonTexture();
                        m_styleButton.active.background = GetGiftizButtonTexture();

                        if (GUI.Button(THelperRect.CreateSquare(0.1F, 0.8F, 0.15F, 1), string.Empty, m_styleButton))
                        {
                            GiftizBinding.buttonClicked();
                        }
                    }
                }
                TPerf.Stop("MainScript_0: OnGUI()");

                TPerf.Start("MainScript_1: OnGUI()");
                GUI.enabled = true;   // otherwise popup are disabled
                // An index loop re-reads Count each step, so actions queued while the list runs
                // also run in this pass, where foreach would throw. Clearing afterwards means each
                // action runs once.
                for (int i = 0; i < THelperGUI.PostGUIList.Count; i++)
                {
                    Action postGUI = THelperGUI.PostGUIList[i];
                    postGUI();
                }
                THelperGUI.PostGUIList.Clear();
                TPerf.Stop("MainScript_1: OnGUI()");

                // Debug: put info in debug panel
                TPerf.Start("MainScript_2: OnGUI()");
                TInGameDebugPanel.GetSingleton().OnGUI();
                TPerf.Stop("MainScript_2: OnGUI()");

                TPerf.Stop("MainScript: OnGUI()");
            }
            catch (System.Exception trapped)
            {
                // Falls back to printing the trace when no logger instance exists.
                if (TLoggerUnity.m_This != null)
                {
                    TLoggerUnity.m_This.LogException(trapped, () => "SGUIManagerScript.OnGUI()");
                }
                else
                {
                    print(THelperException.TraceException(trapped));
                }
            }
        }
    }

	/// <summary>
	/// Maps each of the four Giftiz button states to its texture; any other state gives null.
	/// </summary>
	public Texture2D GetGiftizButtonTexture()
	{
		Texture2D texture = null;
		switch (GiftizBinding.giftizButtonState)
		{
			case GiftizBinding.GiftizButtonState.INVISIBLE:
				texture = m_textureInvisible;
				break;
			case GiftizBinding.GiftizButtonState.NAKED:
				texture =  m_textureNaked;
				break;
			case GiftizBinding.GiftizButtonState.BADGE:
				texture = m_textureBadge;
				break;
			case GiftizBinding.GiftizButtonState.WARNING:
				texture = m_textureWarning;
				break;
		}
		return texture;
	}
}
