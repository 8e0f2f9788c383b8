/*
 * Holds the selected and highlighted units together with the selection graphics made for them, and
 * turns pointer input into move orders for the first selected unit. When no modal is open, each
 * OnUpdate picks the units under the pointer and drops the selected unit from them. It then
 * follows one of three branches: a held mouse button steering toward the pointer, a touch joystick
 * steering by the offset from its centre, or a tap ordering the unit to a unit or a ground point.
 * The picked units left over become the highlight set. Direction orders are throttled, and
 * MoveJoystick tries several nearby destinations until one is free of collision.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Geom;
using Common.Unit;
using Common.Generic;
using Common.Filter;
using Common.Helper;
using Common.World;
using UnityEngine;
using Client.Rendering;
using Common.Server;
using Common.CommandBase;
using InGameGUI;
using Controls.Help;
using Canvas;
using TPath = System.IO.Path;
using InGameDebug;
using Loader;
using Player.UnitType;
using Common.CommandProtocol;
using Common.Avatar;
using Player.Helper;
using Client.View;

namespace Player
{
	public class TSelectionManager : TSuper
	{
		private readonly TSceneWorld Scene;

		public readonly TKillableList<TUnit> SelectedUnitList;
		/// <summary>
		/// Graphics mobiles made for the selection; Select kills them all before building new ones.
		/// </summary>
		private TKillableList<TMobile> m_SelectedMobileList;

		public readonly TKillableList<TUnit> HighlightedUnitList;
		private TKillableList<TMobile> m_HighlightedMobileList;

		private TList<TUnit> m_UnitListPickedTemp;
		
		/// <summary>
		/// Together with m_LastJoystickDirection, this throttles direction orders in OnUpdate.
		/// </summary>
		private DateTime m_DateLastJoystickClick;
		private TVector2D m_LastJoystickDirection;

		private bool m_IsMouse;
		public bool IsMouse
		{
			get { return m_IsMouse; }
		}

		private bool m_IsJoystick;
		public bool IsJoystick
		{
			get { return m_IsJoystick; }
		}
		
		private Vector2 m_JoystickCenter;
		public Vector2 JoystickCenter
		{
			get { return m_JoystickCenter; }
		}

		public TSelectionManager(TSceneWorld scene)
		{
			this.Scene = scene;
			m_SelectedMobileList = new TKillableList<TMobile>();
			SelectedUnitList = new TKillableList<TUnit>();

			m_HighlightedMobileList = new TKillableList<TMobile>();
			HighlightedUnitList = new TKillableList<TUnit>();

			m_UnitListPickedTemp = new TList<TUnit>();
		}
		
		/// <summary>
		/// Replaces the whole selection; a null unit just clears it.
		/// </summary>
		public void Select(TUnit unit)
		{
			m_SelectedMobileList.KillAllElements();
			SelectedUnitList.Clear();

			if(unit != null)
			{
				SelectedUnitList.Add(unit);
				TGraphicDescriptor graphicDescriptor = THelperUnitType.GetGraphicDescriptorOrNull(unit.UnitType);
				if(graphicDescriptor != null)
				{
					TList<TMobile> selectionableMobileList = graphicDescriptor.CreateMobileListForSelection(unit, false, Scene.View);
					m_SelectedMobileList.AddRange(selectionableMobileList);
					foreach(TMobile mobile in selectionableMobileList)
					{
						if(mobile.LeefOrNull != null && mobile.LeefOrNull is ISetSelectionState)
						{
							(mobile.LeefOrNull as ISetSelectionState).SetSelectionState(ESelectionState.Selected, IsHackAndSlashMode());
						}
					}
				}
			}
		}

		/// <summary>
		/// The previous highlight flags are reset before the lists are cleared, and killed units
		/// are skipped when the new set is built.
		/// </summary>
		public void Highlight(TList<TUnit> unitlist)
		{
			for (int i = 0; i < HighlightedUnitList.Count; ++i)
			{
				TUnit unit = HighlightedUnitList[i];
				unit.UnitClientData.IsHighlighted = false;
			}

			m_HighlightedMobileList.KillAllElements();
			HighlightedUnitList.Clear();

			for (int i = 0; i < unitlist.Count; ++i)
			{
				TUnit unit = unitlist[i];
				if (!unit.Killed)
				{
					unit.UnitClientData.IsHighlighted = true;
					HighlightedUnitList.Add(unit);
					TGraphicDescriptor graphicDescriptor = THelperUnitType.GetGraphicDescriptorOrNull(unit.UnitType);
					if (graphicDescriptor != null)
					{
						TList<TMobile> highlightedMobileList = graphicDescriptor.CreateMobileListForSelection(unit, false, Scene.View);
						m_HighlightedMobileList.AddRange(highlightedMobileList);
						foreach (TMobile mobile in highlightedMobileList)
						{
							if (mobile.LeefOrNull != null && mobile.LeefOrNull is ISetSelectionState)
							{
								(mobile.LeefOrNull as ISetSelectionState).SetSelectionState(ESelectionState.Highlighted, IsHackAndSlashMode());
							}
						}
					}
				}
			}
		}

		private bool IsHackAndSlashMode()
		{
            return true;
		}

		public void OnUpdate(TGUIManager guiManager)
		{
            
			// Input is ignored while any modal is on the scene's stack.
			if (Scene.ModalStack.Count == 0)
			{
				// With the debug panel on and shift held, any key press runs a cheat at the
				// pointer instead of normal input.
				if (TInGameDebugPanel.GetSingleton().IsEnabled && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
				{
					if (Input.anyKeyDown)
					{
						bool isValid;
						TVector2D pickedPosition = Scene.PickedPosition(out isValid);
						if (isValid)
						{
							TCheatCode.Cheat(pickedPosition, Scene.WorldSlave, Scene.PlayerPeopleId, Scene);
						}
					}
				}
				else
				{
					// m_UnitListPickedTemp is refilled here, becomes the highlight set at the end
					// and is cleared for the next frame.
					Scene.FillPickedUnitList(m_UnitListPickedTemp);
					if(SelectedUnitList.Count > 0)
					{
						TUnit selectedUnit = SelectedUnitList[0];
						// The selected unit is never highlighted or targeted by its own click.
						m_UnitListPickedTemp.Remove(selectedUnit);
						Vector2 touchPosition;
						THelperGUI.StartMouseOrTouchDown();
						if (IsMouse)
						{
							if (!Input.GetMouseButton(0))
							{
								//End of a mouse operation
								SetMouse_IFN(false);
								// Releasing the button cancels a move-with-destination order, so
								// the unit stops instead of finishing the path.
								if (selectedUnit.FirstOrder != null && selectedUnit.FirstOrder.OrderType == TAIConst.OrderMoveWithDestination)
								{
									TCommandKillOrder commandKillOrder = new TCommandKillOrder();
									commandKillOrder.UnitId = selectedUnit.Id;
									Scene.SendAIRequest(commandKillOrder);
								}
							}
							else
							{
								bool isValid;
								TVector2D pickedPosition = Scene.PickedPosition(out isValid);
								if (isValid)
								{
									TVector2D v = new TVector2D(pickedPosition.X - selectedUnit.Position2D.X, pickedPosition.Y - selectedUnit.Position2D.Y);
									double vnorm = v.Norme();
									if (vnorm > 0)
									{
										TVector2D vnormalized = v.Multiply(1 / vnorm);
										// A new order goes out only when the direction turns
										// enough (a dot product below 0.9, about 26 degrees) or
										// more than 0.2 s has passed since the last one.
										if (vnormalized.Multiply(m_LastJoystickDirection) < 0.9 || m_DateLastJoystickClick < DateTime.UtcNow.AddSeconds(-0.2))
										{
											m_DateLastJoystickClick = DateTime.UtcNow;
											m_LastJoystickDirection = v.Normalize();
											MoveJoystick(selectedUnit, m_LastJoystickDirection);
										}
									}
								}
							}
						}
						else if (IsJoystick)
						{
							if (Input.touchCount == 0)
							{
								SetJoystick_IFN(false, new Vector2(0, 0));
								if (selectedUnit.FirstOrder != null && selectedUnit.FirstOrder.OrderType == TAIConst.OrderMoveWithDestination)
								{
									TCommandKillOrder commandKillOrder = new TCommandKillOrder();
									commandKillOrder.UnitId = selectedUnit.Id;
									Scene.SendAIRequest(commandKillOrder);
								}
							}
							else
							{
								Vector2 mousePositionReal;
								mousePositionReal.x = Input.GetTouch(0).position.x;
								// The touch y is flipped from Unity's bottom-left origin, so it
								// matches the coordinate space of m_JoystickCenter.
								mousePositionReal.y = Screen.height - Input.GetTouch(0).position.y;

								TVector2D v = new TVector2D(mousePositionReal.x - m_JoystickCenter.x, mousePositionReal.y - m_JoystickCenter.y);
								double vnorm = v.Norme();
								if (vnorm > 0)
								{
									TVector2D vnormalized = v.Multiply(1 / vnorm);
									// Dead zone: the offset must exceed a tenth of the screen
									// height, e.g. 108 pixels on a 1080-pixel screen.
									if (vnorm > Screen.height * 0.1f)
									{
										if (vnormalized.Multiply(m_LastJoystickDirection) < 0.9 || m_DateLastJoystickClick < DateTime.UtcNow.AddSeconds(-0.2))
										{
											m_DateLastJoystickClick = DateTime.UtcNow;
											m_LastJoystickDirection = v.Normalize();
											MoveJoystick(selectedUnit, m_LastJoystickDirection);
										}
									}
								}
							}
						}
						else if (!THelperGUI.IsMouseOnGUI && !guiManager.IsMouseOnGUI)
						{
							if (THelperGUI.EndMouseOrTouchUp())
							{
								// Each tap moves the tutorial on: if tip 0 is already cancelled,
								// tip 1 is cancelled, otherwise tip 0.
								if(TTutorialTip.IsCancelled("PageInGame", 0))
								{
									TTutorialTip.Cancel_IFN("PageInGame", 1);
								}
								else
								{
									TTutorialTip.Cancel_IFN("PageInGame", 0);
								}

								if (m_UnitListPickedTemp.Count > 0)
								{
									// Only selectable picked units are kept. The first one becomes
									// the target at its own position; with none left, the tapped
									// ground point is used.
									TList<TUnit> filteredUnitList = new TUnitFilterSelectionable().FilterList(m_UnitListPickedTemp);
									m_UnitListPickedTemp.Clear();
									m_UnitListPickedTemp.AddRange(filteredUnitList);
								}

								if (m_UnitListPickedTemp.Count > 0)
								{
									Scene.OrderManager.SendOrder(m_UnitListPickedTemp[0], m_UnitListPickedTemp[0].Position2D, true);
								}
								else
								{
									bool isValid;
									TVector2D p = Scene.PickedPosition(out isValid);
									if (isValid)
									{
										Scene.OrderManager.SendOrder(null, p, true);
									}
								}
								// Backdating by 2 s keeps the time throttle from holding back the
								// next direction order.
								m_DateLastJoystickClick = DateTime.UtcNow.AddSeconds(-2);
							}
							else if (THelperGUI.IsMouseOrTouchDown(out touchPosition) && THelperGUI.DateStartMouseOrTouchDown.AddSeconds(0.3) < DateTime.UtcNow || new TVector2D(THelperGUI.StartMouseOrTouchDownPosition.x - touchPosition.x, THelperGUI.StartMouseOrTouchDownPosition.y - touchPosition.y).Norme() > Screen.height * 0.1f)
							{
								SetJoystick_IFN(true, THelperGUI.StartMouseOrTouchDownPosition);
							}
						}
					}
					// The highlight set is whatever was picked, minus the selected unit.
					Highlight(m_UnitListPickedTemp);
					m_UnitListPickedTemp.Clear();
				}
			}
		}

		/// <summary>
		/// Tries destinations in turn: 2 units along the direction, then 1 unit, then 2 units along
		/// the direction rotated by π/4, then 2 units after a further −π/2 (π/4 on the other side
		/// of the original). The first one without collision gets the order; if all collide, none
		/// is sent. For direction (1, 0) the candidates lie about (2, 0), (1, 0) and (1.41, ±1.41)
		/// from the unit.
		/// </summary>
		private void MoveJoystick(TUnit unit, TVector2D direction)
		{
			TVector2D destination = unit.Position2D.Add(direction.Multiply(2));
			if (!Scene.WorldSlave.WorldClientData.IsCollision(unit, unit.Position2D, destination, false, null))
			{
				Scene.OrderManager.SendOrder(null, destination, false);
			}
			else
			{
				destination = unit.Position2D.Add(direction);
				if (!Scene.WorldSlave.WorldClientData.IsCollision(unit, unit.Position2D, destination, false, null))
				{
					Scene.OrderManager.SendOrder(null, destination, false);
				}
				else
				{
					TMatrix2D rotation = TMatrix2D.CreateRotate(Math.PI / 4);
					direction = rotation.Multiply(direction);
					destination = unit.Position2D.Add(direction.Multiply(2));
					if (!Scene.WorldSlave.WorldClientData.IsCollision(unit, unit.Position2D, destination, false, null))
					{
						Scene.OrderManager.SendOrder(null, destination, false);
					}
					else
					{
						rotation = TMatrix2D.CreateRotate(-Math.PI / 2);
						direction = rotation.Multiply(direction);
						destination = unit.Position2D.Add(direction.Multiply(2));
						if (!Scene.WorldSlave.WorldClientData.IsCollision(unit, unit.Position2D, destination, false, null))
						{
							Scene.OrderManager.SendOrder(null, destination, false);
						}
					}
				}
			}
		}

		private void SetMouse_IFN(bool isMouse)
		{
		}

		/// <summary>
		/// State changes only on a real switch. Entering joystick mode needs exactly one touch,
		/// while leaving is always allowed. The timestamp is set 10 s back so the first direction
		/// passes the throttle, and touch 0 is frozen for the joystick while it is active.
		/// </summary>
		internal void SetJoystick_IFN(bool isJoystick, Vector2 mousePosition)
		{
			if (m_IsJoystick != isJoystick)
			{
				if (!isJoystick || Input.touchCount == 1)
				{
					m_IsJoystick = isJoystick;
					m_JoystickCenter = mousePosition;
					m_DateLastJoystickClick = DateTime.UtcNow.AddSeconds(-10);

					THelperGUI.SetFreezeTouch0ForJoystick(isJoystick);
				}
			}
		}
	}
}
