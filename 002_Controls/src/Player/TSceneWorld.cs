/*
 * Abstract in-game scene that builds a view, a selection manager, an order manager and the in-game
 * GUI, and is handed its world later through SetWorldSlave. Each frame, DoOnUpdate waits until two
 * protected flags report that the map is loaded and the fog of war has arrived. It then runs the
 * GUI, sound, camera fit, selection input and rendering, in that order, and ends the game once the
 * world carries end-of-game info. Picking turns a mouse or touch point between the top and bottom
 * bars into world coordinates and keeps the units under it. EndGame runs once: it works out the
 * XP, stops the scene, reports to the server and swaps in the end-of-game scene.
 */
using System;
using System.Collections.Generic;
using Loader;
using System.Globalization;
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.Helper;
using Common.RealTime;
using Common.Server;
using Common.Unit;
using Common.World;
using UnityEngine;
using Client.Service;
using OutGameGUI;
using InGameGUI;
using InGameDebug;
using Canvas;
using Client.Rendering;
using Common.Filter;
using System.Text;
using Client.View;
using Common.CommandBase;
using Client.Loader;
using Common.CommandProtocol;
using Player.UnitType;
using Player.Helper;
using Controls;
using Controls.Help;

namespace Player
{
	public abstract class TSceneWorld : TScene, ISendAIRequest, ICameraCenterAtPosition, IIsInScreen
	{
		public readonly int IdMapVer;
		private TWorld m_WorldSlave;
		protected int m_PlayerPeopleId;

		public readonly TView View;
		public readonly TSelectionManager SelectionManager;
		public readonly TOrderManager OrderManager;
		public readonly TInGameGUI InGameGUI;

		private bool m_IsBlack = false;

		/// <summary>
		/// Scratch list for FillPickedUnitList: it collects the units that pass its tests before
		/// they are copied back into the caller's list, and it is emptied after each use.
		/// </summary>
		private TList<TUnit> m_UnitListTemp;

		public TSceneWorld(int idMapVer, TAvatarStaticInfo avatarStaticInfo)
		{
			// Map-load progress starts before the view is built, because DoOnGUI reads it to draw
			// the loading bar until m_IsMapAllLoaded becomes true.
			TLoaderSingleton.GetSingleton().RessourceLoader.StartLoadMapProgress();
			this.IdMapVer = idMapVer;

			TLeefFactoryUnity leefFactory = new TLeefFactoryUnity(TLoaderSingleton.GetSingleton().RessourceLoader, TLoaderSingleton.GetSingleton().RessourceLoader.ImageLoader);
			// The log callback drops the colour and forwards only the message, at level -1.
			View = new TView(new TCanvasUnity(), new TCanvasUnity(), this, delegate(string msg, TColor color) {
				TLoaderSingleton.GetSingleton().Logger.Log(-1, () => msg);
			}, null, new TSoundEngineUnity(), TLoaderSingleton.GetSingleton().RessourceLoader, leefFactory);
			SelectionManager = new TSelectionManager(this);
			OrderManager = new TOrderManager(this);
			this.InGameGUI = new TInGameGUI(this, avatarStaticInfo);

			m_UnitListTemp = new TList<TUnit>();
		}
		
		/// <summary>
		/// Yields null whenever the current scene is of another type.
		/// </summary>
		public static TSceneWorld CurrentSceneWorld
		{
			get
			{
				if(TScene.CurrentScene is TSceneWorld)
				{
					return TScene.CurrentScene as TSceneWorld;
				}
				else
				{
					return null;
				}
			}
		}

		public TWorld WorldSlave
		{
			get { return m_WorldSlave; }
		}

		public int PlayerPeopleId
		{
			get { return m_PlayerPeopleId; }
		}

		public abstract EMapDifficulty MapDifficulty
		{
			get;
		}

		public virtual bool IsSurvival()
		{
			return false;
		}

		/// <summary>
		/// Write-only. When true, DoOnUpdate skips its whole per-frame block and DoOnGUI paints the
		/// full window black, but the end-of-game check still runs.
		/// </summary>
		public bool IsBlack
		{
			set { m_IsBlack = value; }
		}

		public abstract void SendAIRequest(TCommandAtomic commandAtomic);

		public abstract void SendCommandServer(TCommandServer command);

		protected abstract void SendEndOfGameInfoToServer(TXPResult xpResultOrNull);

		#region TScene Membres

		public override void OnShow()
		{
		}

		public override void OnHide()
		{
			base.OnHide();
			this.InGameGUI.Clear();
		}

		public override bool ShowCursor
		{
			get
			{
				return this.InGameGUI.GUIManager.IsMouseOnGUI;
			}
		}

		public override void DoOnUpdate(UnityEngine.Camera camera, double scale)
		{
			base.DoOnUpdate(camera, scale);

			// Audio also stays paused while the map is still loading, even with sound turned on.
			AudioListener.pause = TSoundEngineUnity.IsSoundOff || !m_IsMapAllLoaded;

			if (m_IsMapAllLoaded && m_FOWReceived && !m_IsBlack)
			{
				TPerf.Start("MainScript: Update(): InGameGUI");
				InGameGUI.CreateGUIElements_IFN();
				
				DisplayIntro_IFN();
				InGameGUI.OnUpdate();
				TPerf.Stop("MainScript: Update(): InGameGUI");

				TPerf.Start("MainScript: Update(): SoundEngine");
				(View.SoundEngine as TSoundEngineUnity).OnUpdate();
				TPerf.Stop("MainScript: Update(): SoundEngine");

				TPerf.Start("MainScript: Update(): Camera");
				// The camera sits at the screen centre with an orthographic size of half the
				// screen height, so one world unit of the camera equals one pixel. For example, a
				// 1920x1080 screen puts it at (960, 540) with size 540; the integer division turns
				// a 1081-pixel height into 540 too.
				Vector3 newCameraPosition = new Vector3(Screen.width / 2, Screen.height / 2, 12);
				if (camera.transform.position != newCameraPosition)
				{
					camera.transform.position = newCameraPosition;
				}
				double newOrthographicSize = Screen.height / 2;
				if (camera.orthographicSize != newOrthographicSize)
				{
					camera.orthographicSize = (float)newOrthographicSize;
				}
				View.Scale = scale;
				
				// The view's own position is re-applied every frame so it is refitted to the world
				// size and the new scale. The distance is 0, so AdjustPosition takes its short
				// smoothing time.
				AdjustPosition(View.Position2D, true);
				TPerf.Stop("MainScript: Update(): Camera");

				TPerf.Start("MainScript: Update(): SelectionManager");
				SelectionManager.OnUpdate(InGameGUI.GUIManager);
				TPerf.Stop("MainScript: Update(): SelectionManager");

				TPerf.Start("MainScript: Update(): Render");
				// Nothing is rendered while the world has no units.
				if (m_WorldSlave.UnitList.Count > 0)
				{
					View.Render(WorldSlave.Scheduler.GameTimeInSeconds);
				}
				TPerf.Stop("MainScript: Update(): Render");
			}

			// The world's end-of-game info (avatar death, scenario end, abandon) ends the game,
			// also behind the black screen of an abandon.
			if (m_IsMapAllLoaded && m_FOWReceived && m_WorldSlave.EndOfGameInfo != null)
			{
				EndGame();
			}
		}

		protected abstract void DisplayIntro_IFN();

		public override void DoOnGUI()
		{
			base.DoOnGUI();
			if (m_IsBlack)
			{
				THelperGUI.ColoredArea(THelperRect.FullWindow, TColor.Black);
			}
			else
			{
				DrawControls(false);
				if (!m_IsMapAllLoaded)
				{
					float progress = (float)TLoaderSingleton.GetSingleton().RessourceLoader.GetLoadMapProgress();
					// The bar maps map progress onto its last tenth: a progress of 0.5 draws at
					// 0.95.
					TAbstractSceneLoading.DrawLoadingBar(.9f + .1f * progress);
					TAbstractSceneLoading.DrawSoonAvailable_IFN();
				}
			}
		}
		#endregion

		/// <summary>
		/// Smoothing time defaults to 1e9 seconds. Only a smooth request whose target is less than
		/// 1 unit from the current view position gets five times the mean frame duration, e.g. a
		/// 0.02 s mean gives 0.1 s. The four out flags are discarded.
		/// </summary>
		private void AdjustPosition(TVector2D position, bool isSmooth)
		{
			bool isSlope, isMovedX, isMovedY, isScaled;
			double smoothTimeInSeconds = 1000000000;
			double oldDistance = THelperGeom.Distance2D(position, View.Position2D);
			if (isSmooth && oldDistance < 1)
			{
				smoothTimeInSeconds = 5 * m_WorldSlave.Scheduler.MeanCalculatorFrameDurationInSeconds.Mean();
			}
			View.AdjustPositionAndScale_IFN(WorldSlave.Size, position, smoothTimeInSeconds, out isSlope, out isMovedX, out isMovedY, out isScaled);
		}

		/// <summary>
		/// Builds a unit's map graphics from its type's graphic descriptor, if it has one. An
		/// avatar unit also becomes the only selected unit, since Select clears the previous
		/// selection.
		/// </summary>
		public void CreateLeeves(TUnit unit)
		{
			TGraphicDescriptor graphicDescriptor = THelperUnitType.GetGraphicDescriptorOrNull(unit.UnitType);
			if(graphicDescriptor != null)
			{
				graphicDescriptor.CreateMobileListForMap(unit, false, View);
			}
			if(unit.UnitType.IsAvatar())
			{
				SelectionManager.Select(unit);
			}
		}

		/// <summary>
		/// DoOnUpdate, AdjustPosition and EndGame dereference m_WorldSlave, so the world has to be
		/// set before those paths run.
		/// </summary>
		internal void SetWorldSlave(TWorld worldSlave)
		{
			m_WorldSlave = worldSlave;
			View.SetWorldSlave(worldSlave);
		}

		#region IIsInScreen Membres
		public bool IsInScreen(TBoundingBox2D boundingBox)
		{
			return View.BoundingBoxView.Intersect(boundingBox);
		}

		public bool IsInScreenOrClose(TBoundingBox2D boundingBox)
		{
			// Adds a 10-unit margin so units just off screen also count.
			return View.BoundingBoxView.Intersect(boundingBox.Grow(10));
		}

		public bool IsInScreen(TVector2D position)
		{
			return View.BoundingBoxView.Contains(position);
		}
		#endregion

		/// <summary>
		/// The point is valid only when its y lies strictly between the top bar and the bottom bar.
		/// Then y is shifted by the top bar height, because the canvas starts below that bar. For
		/// example, with a 1000-pixel screen and a top-bar proportion of 0.1, y = 100 is rejected
		/// and y = 150 becomes canvas y 50. An invalid point yields TVector2D.Null.
		/// </summary>
		public TVector2D PickedPosition(out bool isValid)
		{
			bool isMouse;
			Vector2 pickedPosition = THelperGUI.GetMouseOrTouchPosition(out isValid, out isMouse);
			if (isValid)
			{
				if (pickedPosition.y > (Screen.height * TCanvasUnity.ProportionTopBar) && pickedPosition.y < (Screen.height * (1 - TCanvasUnity.ProportionBottomBar)))
				{
					return View.TransformCanvasToWorld(new TVector2D(pickedPosition.x, pickedPosition.y - Screen.height * TCanvasUnity.ProportionTopBar));
				}
				else
				{
					isValid = false;
					return TVector2D.Null;
				}
			}
			return TVector2D.Null;
		}
		
		/// <summary>
		/// Overwrites the caller's list in place. It first fills the list with View.PickRectangle
		/// over a 2x2 square around the pointer, then narrows it to the units whose shape really
		/// contains the point. With an invalid pointer, or when nothing is picked, the list is left
		/// as it was.
		/// </summary>
		public void FillPickedUnitList(TList<TUnit> pickedUnitList)
		{
            bool isPickedPositionValid;
            TVector2D pickedPosition = this.PickedPosition(out isPickedPositionValid);
			if(isPickedPositionValid)
			{
				View.PickRectangle(pickedPosition.Add(new TVector2D(-1, -1)), pickedPosition.Add(new TVector2D(1, 1)), pickedUnitList);

				if(pickedUnitList.Count > 0)
				{
					for(int i = 0; i < pickedUnitList.Count; ++i)
					{
						TUnit unit = pickedUnitList[i];
						// Only selectable units with client data that are visible to the player
						// are considered.
						if(unit.UnitType.IsSelectionable && unit.UnitClientData != null && unit.UnitClientData.IsVisibleForPlayer(true))
						{
							TPolygon2D collisionPolygon = unit.UnitClientData.CalculateComplexGroundCollisionPolygonOrNull();
							// A unit without a complex ground polygon is tested only against its
							// bounding box below.
							if(collisionPolygon == null || collisionPolygon.Contains(pickedPosition))
							{
								bool isNeutral = unit.People.IsNeutral();
								bool isMine = unit.People.Id == unit.World.WorldClientData.PeopleId;
								bool isTeam = !isMine && unit.People.IsTeamWith(unit.World.WorldClientData.People);
								bool isEnemy = !isNeutral && !isMine && !isTeam;
								TBoundingBox2D boundingBox = unit.BoundingBox();
								// Boxes whose longest side is under 1 are replaced by one built
								// from the unit's position and 0.5, so tiny units stay clickable.
								if(boundingBox.MaxLength() < 1)
								{
									boundingBox = new TBoundingBox2D(unit.Position2D, 0.5);
								}
								// Moving enemy units get a box grown by 0.5, which makes them
								// easier to hit while they move.
								if (isEnemy && boundingBox.Grow(0.5).Contains(pickedPosition) && unit.UnitClientData != null && unit.UnitClientData.IsMovingUnit)
								{
									m_UnitListTemp.Add(unit);
								}
								else if(boundingBox.Contains(pickedPosition))
								{
									m_UnitListTemp.Add(unit);
								}
							}
						}
					}
					// The accepted units replace the picked ones, and the scratch list is emptied
					// for the next call.
					pickedUnitList.Clear();
					pickedUnitList.AddRange(m_UnitListTemp);
					m_UnitListTemp.Clear();
				}
			}
		}

		public void CenterAtPosition(TVector2D position)
		{
			CenterAtPosition(position, false);
		}

		public void CenterAtPosition(TVector2D position, bool isSmooth)
		{
			// Half the visible world extent: half the screen width, and half the height between
			// the bars, each divided by the scale. Subtracting it from the target gives the view
			// corner that centres the target. For example, a 1600-pixel width at scale 2 gives a
			// horizontal offset of 400. With a zero extent the view does not move.
			TVector2D canvasSize = new TVector2D(0.5 * Screen.width / View.Scale, 0.5 * Screen.height * (1 - TCanvasUnity.ProportionTopBar - TCanvasUnity.ProportionBottomBar) / View.Scale);
			if(!canvasSize.IsZero())
			{
				TVector2D p = position.Remove(canvasSize);
				AdjustPosition(p, isSmooth);
			}
		}

		/// <summary>
		/// Yields null until the map is loaded and the fog of war has been received.
		/// </summary>
		public override string GetDebug()
		{
			if(m_IsMapAllLoaded && m_FOWReceived)
			{
				StringBuilder result = new StringBuilder();
				result.AppendLine("World " + WorldSlave.Size.ToDisplayableString());
				result.AppendLine("View Position " + View.Position2D.ToDisplayableString());
				result.AppendLine("View Scale " + View.Scale.ToString("F2", CultureInfo.InvariantCulture));
				result.AppendLine("View BoundingBox " + View.BoundingBoxView.ToDisplayableString());
				result.AppendLine("Background " + View.CanvasBackground.Children.Count);
				result.AppendLine("Foreground " + View.CanvasMove.Children.Count);
				result.AppendLine("GameTime " + WorldSlave.Scheduler.GameTimeInSeconds.ToString("F2", CultureInfo.InvariantCulture));
				result.AppendLine("GameSpeed " + WorldSlave.Scheduler.GameSpeed.ToString("F2", CultureInfo.InvariantCulture));
				bool isValid;
				TVector2D pickedPosition = PickedPosition(out isValid);
				if(isValid)
				{
					result.AppendLine("PickedPosition " + pickedPosition.ToDisplayableString());
				}
				return result.ToString();
			}
			else
			{
				return null;
			}
		}

		private TMapConfiguration m_MapConfiguration;

		protected TMapConfiguration MapConfiguration
		{
			get { return m_MapConfiguration; }
		}

		/// <summary>
		/// Called once the map has started; keeps the map configuration that EndGame uses for the XP.
		/// </summary>
		internal virtual void StartGame(TMapConfiguration mapConfiguration, TScenarioType scenarioType)
		{
			m_MapConfiguration = mapConfiguration;
		}

		#region fog of War

		private TFogOfWarManager m_FogOfWarManager;

		public TFogOfWarManager FogOfWarManager
		{
			get { return m_FogOfWarManager; }
		}

		private TImagePixelBuffer m_ImagePixelBufferFOW;

		public TImagePixelBuffer ImagePixelBufferFOW
		{
			get { return m_ImagePixelBufferFOW; }
		}

		private TLeefFogOfWarUnity m_LeefFogOfWarUnity;

		/// <summary>
		/// Null until AddLeefFOW_IFN has created the fog-of-war leef.
		/// </summary>
		public Material FOWMaterial
		{
			get { return m_LeefFogOfWarUnity != null ? m_LeefFogOfWarUnity.FOWMaterial : null;	}
		}

		/// <summary>
		/// The buffer is what AddLeefFOW_IFN needs to create the fog-of-war leef; without it no
		/// leef is made.
		/// </summary>
		public void InitFogOfWarManager(TFogOfWarManager fogOfWarManager, TImagePixelBuffer imagePixelBuffer)
		{
			m_FogOfWarManager = fogOfWarManager;
			m_ImagePixelBufferFOW = imagePixelBuffer;
		}
		#endregion

		/// <summary>
		/// Neither flag is set in this class, but both gate updates, debug output and the
		/// end-of-game check.
		/// </summary>
		protected bool m_IsMapAllLoaded;
		protected bool m_FOWReceived;

		#region Etats de la scène

		private bool m_IsEnded = false;

		/// <summary>
		/// The m_IsEnded guard matters because DoOnUpdate calls EndGame on every frame while the
		/// world's end-of-game info is set.
		/// </summary>
		public void EndGame()
		{
			if(!m_IsEnded)
			{
                TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "END OF GAME TSceneWorld.EndGame in 1");
				m_IsEnded = true;

				TPeople playerPeople = m_WorldSlave.GetPeopleFromId(m_PlayerPeopleId);
				TXPResult xpOrNull = null;
				// XP stays null when StartGame never stored a map configuration.
				if (m_MapConfiguration != null)
				{
					xpOrNull = m_MapConfiguration.CalculateXP(m_WorldSlave, playerPeople);
				}

				// Stop is handed to TScene.Dispatch_IFN instead of being called here directly.
				TScene.Dispatch_IFN(true, () => {
					this.Stop();
				});
				// Pending fire queries are sent before the end-of-game info goes to the server.
				TStorageSingleton.GetSingleton().SendFireQueries_IFN(true);
				SendEndOfGameInfoToServer(xpOrNull);

				bool isCampaignCompleted = false;
				if (m_MapConfiguration is TMapConfigurationCampaign)
				{
					isCampaignCompleted = (m_MapConfiguration as TMapConfigurationCampaign).IsAttemptToCompleteCampaign;
				}
                TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "END OF GAME TSceneWorld.EndGame in 2");
				// isCampaignCompleted stays false unless the configuration is a campaign one that
				// flags an attempt to complete the campaign.
				TScene.ReplaceCurrentScene(new TSceneEndOfGame(m_WorldSlave, playerPeople, xpOrNull, AvatarOrNull, MapDifficulty, isCampaignCompleted, IsSurvival()));
			}
		}

		protected virtual TAvatar AvatarOrNull
		{
			get { return null; }
		}

		/// <summary>
		/// Clears the fog-of-war manager after stopping it, so a repeated Stop leaves it alone.
		/// </summary>
		public virtual void Stop()
		{
            TLoaderSingleton.GetSingleton().Logger.Log(-1, () => "END OF GAME TSceneWorld.Stop");
			if (m_FogOfWarManager != null)
			{
				m_FogOfWarManager.Stop();
				m_FogOfWarManager = null;
			}
		}
		#endregion

		/// <summary>
		/// Without a FOW buffer this does nothing. Otherwise a single mobile covering the whole
		/// world, from (0, 0) to the world size, carries the fog leef linked into the view.
		/// </summary>
		protected void AddLeefFOW_IFN()
		{
			if (ImagePixelBufferFOW != null)
			{
				TMobile mobileFow = new TMobileWorld(new TBoundingBox2D(new TVector2D(0, 0), WorldSlave.Size), WorldSlave);
				this.m_LeefFogOfWarUnity = new TLeefFogOfWarUnity(mobileFow, THelperLeef.ZIndex(Client.View.TLeefZIndex.TileCenterBasedSorting0), ImagePixelBufferFOW);
				m_LeefFogOfWarUnity.Link(View);
			}
		}
	}
}
