/*
 * Shows an avatar's equipment as equipped and bag slots and lets the user drag artifacts between
 * slots or onto extra drop targets. A slot manager, created by name from the equipment's
 * SlotManagerClassName, lays out the slot controls and keeps maps from slot id to slot rectangle,
 * slot control and artifact instance. OnGUI rebuilds the controls whenever the container's
 * Equipment reference changes, then runs a two-state drag: a press on an occupied slot starts it,
 * holding moves a square image that follows the pointer while slots that cannot accept the
 * artifact are disabled, and releasing moves or swaps the artifact or hands it to an extra target.
 */
using System;
using Client.Loader;
using Common;
using Common.Avatar;
using Common.Generic;
using Common.ODX;
using Common.Unit;
using Loader;
using Player.Avatar;
using UnityEngine;
using SlotManager;

namespace Controls
{
	public class TAvatarEquipmentViewer : TControlWithControlList
	{
		public readonly TAvatarContainer AvatarContainer;
		private TSlotManager m_SlotManager;
		/// <summary>
		/// Compared by reference in OnGUI; it starts null, so the first frame always calls Fill.
		/// </summary>
		private Common.Avatar.TEquipment m_LastEquipement;
		
		private TArtifactInstance m_ArtifactInstanceDragDrop;
		private bool m_IsDragDrop;
		private int m_SelectedSlotId;
		private Rect m_RectBody;
		private Rect m_RectBag;
		private Action<int, Common.Avatar.TArtifactInstance> m_ActionOnClickOrNull;
		private bool m_CanDragAndDrop;
		private bool m_DisplayHint;
		private bool m_IsVertical;
		private Action m_ActionOnDropOrNull;

        /// <summary>
        /// Extra rectangles where a dragged artifact can be dropped; the callback receives the
        /// source slot id and its artifact instance, and only the first rectangle containing the
        /// release point fires.
        /// </summary>
        public readonly TList<TPair<Rect, Action<int, TArtifactInstance>>> AdditionalDropTargetList;

        private bool m_DrawBackground;
		
		public TAvatarEquipmentViewer(Rect rect, Rect rectBody, Rect rectBag, bool displayHint, bool isVertical, Action<int, Common.Avatar.TArtifactInstance> actionOnClickOrNull, bool canDragAndDrop, TAvatarContainer avatarContainer, Action actionOnDropOrNull, bool drawBackground) : base(rect)
		{
			AvatarContainer = avatarContainer;
			m_DrawBackground = drawBackground;
			m_ActionOnDropOrNull = actionOnDropOrNull;
			m_IsVertical = isVertical;
			m_DisplayHint = displayHint;
			// Created once, from the equipment present at construction; later rebuilds in Fill
			// reuse this same manager.
			m_SlotManager = TODX.GetSingleton().GetTypeData(AvatarContainer.Equipment.SlotManagerClassName).CreateObject<TSlotManager>(true);
			m_LastEquipement = null;
			m_RectBody = rectBody;
			m_RectBag = rectBag;
			m_ActionOnClickOrNull = actionOnClickOrNull;
			m_CanDragAndDrop = canDragAndDrop;
            AdditionalDropTargetList=new TList<TPair<Rect, Action<int, TArtifactInstance>>>();
		}

		public override void Translate(Vector2 translate)
		{
			base.Translate(translate);
			// The body and bag rectangles move with the control, because Fill lays out headers and
			// slots from them.
			m_RectBody=InGameGUI.THelperRect.Translate(m_RectBody, translate);
			m_RectBag=InGameGUI.THelperRect.Translate(m_RectBag, translate);
		}

        private void Fill()
		{
			// Rebuilding drops any drag in progress, since the slot controls it relied on are
			// replaced.
			ClearControls();
			m_ArtifactInstanceDragDrop=null;
			m_IsDragDrop=false;
			if (m_DrawBackground)
			{
				AddControl(new TBox(m_RectBody));
				AddControl(new TBox(m_RectBag));
			}
			Rect rectHeaderBody=new Rect(m_RectBody.xMin, m_RectBody.yMin+5, m_RectBody.width, 30f);
			// The slot area starts 30 below the top and is 30 shorter; with a body rectangle at y
			// = 100 and height 400, the header spans 105 to 135 and the slots 130 to 500.
			Rect rectBody=new Rect(m_RectBody.xMin, m_RectBody.yMin+30f, m_RectBody.width, m_RectBody.height-30f);

			Rect rectHeaderBag=new Rect(m_RectBag.xMin, m_RectBag.yMin+5, m_RectBag.width, 30f);
			Rect rectBag=new Rect(m_RectBag.xMin, m_RectBag.yMin+30f, m_RectBag.width, m_RectBag.height-30f);

			AddControl(new TLabel(rectHeaderBody, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "EQUIPED")));
			AddControl(new TLabel(rectHeaderBag, Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "BAG")));

			// The slot manager adds its controls to this viewer, so it has to run after
			// ClearControls above.
			m_SlotManager.PrepareGUI(this, rectBody, rectBag, m_DisplayHint, m_IsVertical);
			m_LastEquipement=AvatarContainer.Equipment;
		}

		private void ClearArtifactDetail()
		{
			if (m_ArtifactInstanceDragDrop!=null)
			{
                m_ArtifactInstanceDragDrop = null;
			}
		}

		/// <summary>
		/// Called both by a press that starts a drag and from outside; it records the selected
		/// slot, resets the drag flag, and forwards the call to the click callback even when the
		/// instance is null.
		/// </summary>
		public void OnArtifactSelected(int slotId, TArtifactInstance artifactInstance)
		{
			m_IsDragDrop = false;
			m_SelectedSlotId = slotId;

			ClearArtifactDetail();
			if (artifactInstance != null)
			{
				m_ArtifactInstanceDragDrop=artifactInstance;
            }
			if (m_ActionOnClickOrNull!=null)
			{
				m_ActionOnClickOrNull(slotId, artifactInstance);
			}
		}

		protected override void OnGUI()
		{
			if (m_LastEquipement != AvatarContainer.Equipment)
			{
				Fill();
			}
			DrawControls();
			if (m_IsDragDrop)
			{
				TArtifact artifact = Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactInstanceDragDrop.IdArtifact);

				Vector2 mousePosition;
				// The pointer still held means the drag continues; otherwise this frame is the
				// release.
				if (InGameGUI.THelperGUI.IsMouseOrTouchDown(out mousePosition))
				{
					// drag and drop en cours.
					Vector2 mouseDownPosition = InGameGUI.THelperGUI.GetMouseOrTouchPosition(out bool isMouse, out bool isWheel);

						// autorisation
					float size = 1000000f;
					foreach (int index in m_SlotManager.DicoSlotIdToArtifactSlot.Keys)
					{
						if (index!=m_SelectedSlotId)					
						{
                            TArtifactSlot artifactSlot=m_SlotManager.DicoSlotIdToArtifactSlot[index];
							// Acceptance is re-checked every frame, so only slots that can take
							// the dragged artifact stay enabled.
							artifactSlot.IsEnabled = m_SlotManager.CanArtifactBeAssignedToSlot(artifact, index, m_LastEquipement);
							if (artifactSlot.MyRect.width<size) {size = artifactSlot.MyRect.width; }
							if (artifactSlot.MyRect.height<size) {size = artifactSlot.MyRect.height; }
						}
					}

					// position du drag and drop
					TArtifactInstance artifactInstance=m_SlotManager.DicoSlotIdToArtifactInstance[m_SelectedSlotId];
					Rect rect=new Rect(mouseDownPosition.x-size/2, mouseDownPosition.y-size/2, size, size);
					TArtifactViewer.Draw(rect, artifactInstance, false);
					// hint
					if (!isWheel && m_DisplayHint)
					{
						// The hint is queued on PostGUIList so it is drawn after the rest of the
						// GUI.
						InGameGUI.THelperGUI.PostGUIList.Add(delegate()
						{
							Rect hintRect = InGameGUI.THelperGUI.HintRect(rect, 350f, 160f, true);
							TArtifactDetail.Draw(hintRect, artifactInstance);
						});
					}
				}
				else
				{
					// On release every other slot is re-enabled, whatever happens to the drop.
					foreach (int index in m_SlotManager.DicoSlotIdToArtifactSlot.Keys)
					{
						if (index!=m_SelectedSlotId)
						{
                            TArtifactSlot artifactSlot=m_SlotManager.DicoSlotIdToArtifactSlot[index];
							artifactSlot.IsEnabled = true;
						}
					}
					
					// The first slot containing the release point that accepts the artifact is
					// used; a swap also requires the target's current artifact to fit the source
					// slot, and if it does not, nothing moves but the search still stops.
					foreach (int index in m_SlotManager.DicoSlotIdToSlotRect.Keys)
					{
						if (index!=m_SelectedSlotId)
						{
							Rect rectSlot = m_SlotManager.DicoSlotIdToSlotRect[index];
							if (rectSlot.Contains(mousePosition))
							{
								if (m_SlotManager.CanArtifactBeAssignedToSlot(artifact, index, m_LastEquipement))
								{
									TArtifactInstance artifactInstanceToSwap=m_SlotManager.DicoSlotIdToArtifactInstance[index];
									TArtifact artifactToSwap = null;
									if (artifactInstanceToSwap != null)
									{
										artifactToSwap=Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstanceToSwap.IdArtifact);
									}
									if (artifactInstanceToSwap==null || m_SlotManager.CanArtifactBeAssignedToSlot(artifactToSwap, m_SelectedSlotId, m_LastEquipement))
									{
										m_SlotManager.Move(AvatarContainer, m_ArtifactInstanceDragDrop, m_SelectedSlotId, artifactInstanceToSwap, index);
										if (m_ActionOnDropOrNull!=null) {m_ActionOnDropOrNull();}
									}
									break;
								}
							}
						}
					}

					// Extra targets are checked whether or not a slot drop happened above.
					foreach (TPair<Rect, Action<int, TArtifactInstance>> pair in AdditionalDropTargetList)
					{
						if (pair.First.Contains(mousePosition))
						{
                            pair.Second(m_SelectedSlotId, m_SlotManager.DicoSlotIdToArtifactInstance[m_SelectedSlotId]);
                            if (m_ActionOnDropOrNull != null) { m_ActionOnDropOrNull(); }
							break;
						}
					}
					// The drag ends on release even when no target took the artifact.
					m_IsDragDrop=false;
				}
			}
			else
			{
				if (InGameGUI.THelperGUI.StartMouseOrTouchDown())
				{
					// Dragging needs the viewer's permission and an enabled GUI; an empty slot has
					// a null instance and cannot start a drag.
					if (m_CanDragAndDrop && GUI.enabled)
					{
						Vector2 mousePosition=InGameGUI.THelperGUI.GetMouseOrTouchPosition(out bool isMouse, out bool isWheel);

						foreach (int index in m_SlotManager.DicoSlotIdToSlotRect.Keys)
						{
							Rect rectSlot = m_SlotManager.DicoSlotIdToSlotRect[index];
							if (rectSlot.Contains(mousePosition))
							{
								if (m_SlotManager.DicoSlotIdToArtifactInstance[index] != null) // est null si slot vide !
								{
									OnArtifactSelected(index, m_SlotManager.DicoSlotIdToArtifactInstance[index]);

									m_IsDragDrop=true;
									break;
								}
							}
						}
					}
				}
			}
		}

    }
}
