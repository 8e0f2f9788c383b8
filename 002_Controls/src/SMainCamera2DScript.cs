/*
 * Drives the main camera. Start sets up a flipped orthographic camera and pauses audio. Once
 * BASE_URL is non-empty, Update initialises the loader and debug panel a single time. After that,
 * each frame it may start the looping out-of-game music, advances the loader, and pans the world
 * view or follows a single selected unit. It then updates the current scene and sets cursor
 * visibility, and when FixedFrameRate is on it pads the frame to a minimum length. Exceptions
 * inside the per-frame work are logged instead of propagating.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using System.Threading;

using Misc;

using Message.Ressource;

using Client.Service;

using Canvas;

using InGameDebug;

using Common.RealTime;
using Common.Helper;
using Common.Geom;

using Player;

using Loader;
using InGameGUI;

public class SMainCamera2DScript : MonoBehaviour
{
    private double m_Scale;

    private bool m_IsOutGameMusicLaunched = false;
	private bool m_InitDone = false;

    private int m_FrameRateWait = 0;
	
    void Start()
    {
                RenderSettings.ambientLight = Color.white;

        this.transform.position = new Vector3(200, 200, 12);
        // Rotating 180 degrees about X turns the camera to face negative Z, with Y pointing down
        // on screen.
        this.transform.Rotate(180, 0, 0);
        this.camera.farClipPlane = 100;
        this.camera.nearClipPlane = 0.3F;
        // Half the screen height as orthographic size gives one world unit per pixel vertically.
        this.camera.orthographicSize = Screen.height/2;
        this.camera.isOrthoGraphic = true;
        this.camera.backgroundColor = Color.black;

        AudioListener.pause = true;

        m_FrameRateWait = 0;
        // Minimum frame length in milliseconds when FixedFrameRate is on; 20 ms caps the rate at
        // about 50 frames per second.
        m_FrameRateWait = 20;
    }

    void Update()
    {
		if (TLoaderSingleton.BASE_URL != string.Empty && ! m_InitDone)
		{
            // The flag is set before the init calls, so they are not repeated on later frames even
            // if one throws.
            m_InitDone = true;
		    TLoaderSingleton.GetSingleton().Init_IFN();
		    TInGameDebugPanel.GetSingleton().Init_IFN(false);
	    }
        
		if (m_InitDone)
		{
		    try
            {
                // The music starts at most once. It needs a ready loader that is not loading, no
                // world scene, the music clip already registered, and a current scene that shows
                // the cursor.
                if (!m_IsOutGameMusicLaunched
                    && TLoaderSingleton.GetSingleton().IsReady
                    && TSceneWorld.CurrentSceneWorld == null
                    && !TLoaderSingleton.GetSingleton().RessourceLoader.IsDuringLoading(true, true)
                    && TSoundEngineUnity.DicoIdToAudioClip.ContainsKey(TConst.GetSingleton().Sound.OutGameMusic)
                    && TScene.CurrentScene != null
                    && TScene.CurrentScene.ShowCursor)
                {
                    AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
                    AudioClip clip = TSoundEngineUnity.DicoIdToAudioClip[TConst.GetSingleton().Sound.OutGameMusic];
                    audioSource.clip = clip;
                    audioSource.loop = true;
                    audioSource.Play();
                    m_IsOutGameMusicLaunched = true;
                }

                // Scale 42 at a 600-pixel-high screen, growing with height: 1200 pixels gives 84.
                m_Scale = 42 * (Screen.height / 600.0);

                Stopwatch stopwatch = new Stopwatch();
				stopwatch.Start();

                TPerfFrame.OnUpdate();
                TPerf.Start("MainScript: Update()");

                TLoaderSingleton.GetSingleton().OnUpdate();

                if (TSceneWorld.CurrentSceneWorld != null)
                {
                    if (TSceneWorld.CurrentSceneWorld.SelectionManager.SelectedUnitList.Count != 1)
                    {
                        // The axes pan the view by up to 50 units per second; vertical input is
                        // negated because screen Y points down.
                        TVector2D offset = new TVector2D(Input.GetAxis("Horizontal") * 50 * Time.deltaTime, -Input.GetAxis("Vertical") * 50 * Time.deltaTime);
                        TSceneWorld.CurrentSceneWorld.View.Position2D = TSceneWorld.CurrentSceneWorld.View.Position2D.Add(offset);
                    }
                    else
                    {
                        // With exactly one unit selected, the view recentres on it every frame and
                        // axis panning is ignored.
                        TSceneWorld.CurrentSceneWorld.CenterAtPosition(TSceneWorld.CurrentSceneWorld.SelectionManager.SelectedUnitList[0].Position2D, true);
                    }
                }

                if (TScene.CurrentScene != null)
                {
                    TScene.CurrentScene.OnUpdate(camera, m_Scale);
                    // IsMouseOnGUI comes from the previous OnGUI pass, so the cursor also shows
                    // while the mouse is over GUI.
                    Screen.showCursor = TScene.CurrentScene.ShowCursor || THelperGUI.IsMouseOnGUI;
                }
                else
                {
                    Screen.showCursor = true;
                }

                if (TDebugConfig.GetSingleton().FixedFrameRate)
                {
				    TPerf.Start("MainScript: Update(): Wait");
					// Sleeps in 1 ms steps until 20 ms have passed since the stopwatch started;
					// time spent before it started, including the music check, is not counted.
					while (stopwatch.ElapsedMilliseconds < m_FrameRateWait)
					{
						Thread.Sleep(1);
					}
				    TPerf.Stop("MainScript: Update(): Wait");
				}

                TPerf.Stop("MainScript: Update()");
            }
            catch (System.Exception trapped)
            {
                if (TLoggerUnity.m_This != null)
                {
                    TLoggerUnity.m_This.LogException(trapped, () => "SMainCameraScript.Update()");
                }
                else
                {
                    print(THelperException.TraceException(trapped));
                }
            }
        }
    }
}
