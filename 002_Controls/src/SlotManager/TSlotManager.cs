/*
 * Builds the equipment screen of an avatar and handles buying more bag or gem slots. PrepareGUI
 * stores the viewer, lets the subclass draw the body slots through DrawAvatarBody, then lays out
 * the bag and adds the plus buttons. Every slot goes through DrawSlot, which records its rect,
 * artifact and control under the slot id and sends clicks back to the viewer. A plus button opens
 * a yes/no dialog; a confirmed purchase clones the equipment, raises the bag or gem slot count,
 * sets the clone on the avatar container and sends a diamond spend message, whose reply reaches
 * OnMessageReceived and reloads the diamond balance. Subclasses supply the body layout, the slot
 * rules and Move.
 */
using Common.Avatar;
using Common.World;
using Loader;
using Player.Avatar;
using InGameGUI;
using Message.Ressource;
using Common.ODX;
using Common.Protocol;
using Message.User;

namespace SlotManager
{
    public abstract partial class TSlotManager : TSuper, IOnMessageReceived
    {
        /// <summary>
        /// Set at the start of each PrepareGUI and read by DrawSlot, the dialogs and their
        /// callbacks, so PrepareGUI has to run before any of them.
        /// </summary>
        private Controls.TAvatarEquipmentViewer m_AvatarEquipmentViewer;

        /// <summary>
        /// Link between slot id and location
        /// </summary>
        public readonly Common.Generic.TDictionary<int, UnityEngine.Rect> DicoSlotIdToSlotRect;
        /// <summary>
        /// Link between slot id and artifact instance
        /// </summary>
        public readonly Common.Generic.TDictionary<int, TArtifactInstance> DicoSlotIdToArtifactInstance;
        /// <summary>
        /// Link between slot id and artifact slot control
        /// </summary>
        public readonly Common.Generic.TDictionary<int, Controls.TArtifactSlot> DicoSlotIdToArtifactSlot;


		//abstract methods
        protected abstract void DrawAvatarBody(Controls.TAvatarEquipmentViewer avatarEquipmentViewer, UnityEngine.Rect avatarRect, bool displayHint, bool isVertical,
            out bool isPlusEnabled, out UnityEngine.Rect rectPlusButton);
        public abstract bool CanArtifactBeAssignedToSlot(TArtifact artifact, int slotId, TEquipment equipment);
        public abstract void Move(TAvatarContainer avatarContainer, TArtifactInstance srcArtifactInstance,
            int srcSlotId, TArtifactInstance destArtifactInstanceOrNull, int destSlotId);
        //end

        public TSlotManager()
        {
            // DrawSlot writes these through the indexer, so drawing an id again replaces its rect,
            // artifact and control rather than adding a second entry.
            DicoSlotIdToSlotRect = new Common.Generic.TDictionary<int, UnityEngine.Rect>();
            DicoSlotIdToArtifactInstance = new Common.Generic.TDictionary<int, TArtifactInstance>();
            DicoSlotIdToArtifactSlot = new Common.Generic.TDictionary<int, Controls.TArtifactSlot>();
        }

        /// <summary>
        /// displayHint reaches every slot control; isVertical only goes to DrawAvatarBody, so the
        /// bag layout is the same in both orientations.
        /// </summary>
        public void PrepareGUI(Controls.TAvatarEquipmentViewer avatarEquipmentViewer, UnityEngine.Rect rectBody, UnityEngine.Rect rectBag,
            bool displayHint, bool isVertical)
        {
            this.m_AvatarEquipmentViewer = avatarEquipmentViewer;

            bool isPlusEnabled;
            UnityEngine.Rect rectPlusButton;

            //Draws equipment on body
            DrawAvatarBody(avatarEquipmentViewer, rectBody, displayHint, isVertical, out isPlusEnabled, out rectPlusButton);

            // DrawAvatarBody sets isPlusEnabled when at least one gem slot is still locked; the
            // button has to be added here, because DrawAvatarBag overwrites rectPlusButton with
            // the bag's plus place.
            if (isPlusEnabled)
            {
                avatarEquipmentViewer.AddControl(new Controls.TButton(rectPlusButton.SquareCenter(), TConst.GetSingleton().Image.Unit.GemPlusIcon, OnMoreGemSlot));
            }

            //Draw the bag
            DrawAvatarBag(avatarEquipmentViewer, rectBag, displayHint, out rectPlusButton);

            //Add plus button
            if (this.m_AvatarEquipmentViewer.AvatarContainer.Equipment.SizeOfBag() < 16)
            {
                // The bag plus button appears only while the bag has fewer than 16 places, in the
                // place after the last bag slot.
                avatarEquipmentViewer.AddControl(new Controls.TButton(rectPlusButton.SquareCenter(), TConst.GetSingleton().Image.Unit.BagPlusIcon, OnMoreSlots));
            }
        }

        /// <summary>
        /// Triggered when the player wants to unlock a bag slot
        /// </summary>
        private void OnMoreSlots()
        {
            // The dialog shows the diamond price of one more bag place; the answer goes to
            // OnConfirm.
            new Controls.TYesNoDialog(Player.TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Do you want to add one more slot to your bag?"), 
                true, m_AvatarEquipmentViewer.AvatarContainer.Equipment.PriceMoreSlotDiamond(), true, "OK", "Cancel", OnConfirm);
        }

        /// <summary>
        /// Triggered when the player wants to unlock a gem slot
        /// </summary>
        private void OnMoreGemSlot()
        {
            new Controls.TYesNoDialog(Player.TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Do you want to add one more gem slot to your avatar?"), 
                true, m_AvatarEquipmentViewer.AvatarContainer.Equipment.PriceMoreGemSlotDiamond(), true, "OK", "Cancel", OnConfirmGem);
        }

        private void OnConfirmGem(bool isYes)
        {
            if (isYes)
            {
                // The price is read again rather than taken from the dialog and compared with the
                // locally stored balance; the balance is not lowered here but reloaded when the
                // spend reply arrives in OnMessageReceived.
                int diamondSpend = m_AvatarEquipmentViewer.AvatarContainer.Equipment.PriceMoreGemSlotDiamond();
                if (Player.TStorageSingleton.GetSingleton().UserData.Diamond >= diamondSpend)
                {
                    // The change is made on a clone that is then handed to SetEquipment, so the
                    // current equipment object is not edited; the cast throws InvalidCastException
                    // unless the equipment is a TEquipmentCampaign2.
                    TEquipment newEquipment = TODX.GetSingleton().Clone(m_AvatarEquipmentViewer.AvatarContainer.Equipment);
                    ((TEquipmentCampaign2)newEquipment).UnlockedSlots++;
                    m_AvatarEquipmentViewer.AvatarContainer.SetEquipment(newEquipment);

                    //Send to backend
                    TMessageSpendUserDiamond message = new TMessageSpendUserDiamond();
                    message.AvatarId = m_AvatarEquipmentViewer.AvatarContainer.IdOrZero;
                    message.Diamond = diamondSpend;
                    message.IdCampaign = Player.TStorageSingleton.GetSingleton().IdCampaign;
                    message.UserId = Player.TStorageSingleton.GetSingleton().UserAuth.UserId;
                    message.TargetProductIndex = 0; //Angel offer index
                    message.TargetProductType = Message.Ressource.TTargetProductTypeConst.MORE_GEM_SLOT;

                    // Passing this makes the reply come back to OnMessageReceived.
                    Player.TStorageSingleton.GetSingleton().SendDataAsync(this, message);
                }
                else
                {
                    // Too few diamonds: the buy diamond dialog opens and the equipment stays as it
                    // was.
                    new Controls.TBuyDiamondDialog(Player.TScene.CurrentScene, m_AvatarEquipmentViewer.AvatarContainer, false);
                }
            }
        }

        /// <summary>
        /// Same flow as OnConfirmGem, but it raises BagSizeLevel by one and sends MORE_BAG_SLOT as
        /// the product type.
        /// </summary>
        private void OnConfirm(bool isYes)
        {
            if (isYes)
            {
                int diamondSpend = m_AvatarEquipmentViewer.AvatarContainer.Equipment.PriceMoreSlotDiamond();
                if (Player.TStorageSingleton.GetSingleton().UserData.Diamond >= diamondSpend)
                {
                    TEquipment newEquipment = TODX.GetSingleton().Clone(m_AvatarEquipmentViewer.AvatarContainer.Equipment);
                    newEquipment.BagSizeLevel ++;
                    m_AvatarEquipmentViewer.AvatarContainer.SetEquipment(newEquipment);

                    //Send to backend
                    TMessageSpendUserDiamond message = new TMessageSpendUserDiamond();
                    message.AvatarId = m_AvatarEquipmentViewer.AvatarContainer.IdOrZero;
                    message.Diamond = diamondSpend;
                    message.IdCampaign = Player.TStorageSingleton.GetSingleton().IdCampaign;
                    message.UserId = Player.TStorageSingleton.GetSingleton().UserAuth.UserId;
                    message.TargetProductIndex = 0; //Angel offer index
                    message.TargetProductType = Message.Ressource.TTargetProductTypeConst.MORE_BAG_SLOT;

                    Player.TStorageSingleton.GetSingleton().SendDataAsync(this, message);
                }
                else
                {
                    new Controls.TBuyDiamondDialog(Player.TScene.CurrentScene, m_AvatarEquipmentViewer.AvatarContainer, false);
                }
            }
        }

        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageSpendUserDiamond)
            {
                // Any spend-diamond reply, from either purchase, reloads the balance; other
                // message types are ignored.
                Player.TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
            }
        }

        #region Which Slot and Artifact are displayed at which place

        protected void DrawSlot(int slotId, UnityEngine.Rect rect, TArtifactInstance artifactInstance, int backgroundImage, bool displayHint)
        {
            DicoSlotIdToSlotRect[slotId] = rect;
            DicoSlotIdToArtifactInstance[slotId] = artifactInstance;

            // The lambda captures slotId and artifactInstance as drawn, so a click reports what
            // the slot held at drawing time even if the equipment has changed since.
            Controls.TArtifactSlot artifactSlot = new Controls.TArtifactSlot(rect, artifactInstance, ()=>OnSlotClicked(slotId, artifactInstance), backgroundImage, displayHint);
            m_AvatarEquipmentViewer.AddControl(artifactSlot);
            DicoSlotIdToArtifactSlot[slotId] = artifactSlot;
        }

        /// <summary>
        /// Lays the bag out as square places in 4 columns: one slot for each place of the bag
        /// (SizeOfBag), filled in bag order with the items that take room, then one place for the
        /// plus button, returned in rectPlusButton. Bag slot ids are negative (-1 for the first
        /// place), which Move and CanArtifactBeAssignedToSlot take as the bag.
        /// </summary>
        private void DrawAvatarBag(Controls.TAvatarEquipmentViewer avatarEquipmentViewer, UnityEngine.Rect rectBag, bool displayHint, out UnityEngine.Rect rectPlusButton)
        {
            TEquipment equipment = avatarEquipmentViewer.AvatarContainer.Equipment;
            Common.Generic.TList<TArtifactInstance> itemList = new Common.Generic.TList<TArtifactInstance>();
            if (equipment.Bag != null)
            {
                foreach (TEquipmentItem item in equipment.Bag)
                {
                    // Artifacts flagged NoSpaceNeeded stay in the bag data but get no place on
                    // screen, so the next item moves up into their place.
                    if (!TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(item.ArtifactInstance.IdArtifact).NoSpaceNeeded)
                    {
                        itemList.Add(item.ArtifactInstance);
                    }
                }
            }
            // One extra place is kept for the plus button, and nbLine rounds up to full rows of 4.
            // With SizeOfBag() = 5: nbPlace = 6, nbLine = (6 + 3) / 4 = 2; slots -1 to -4 fill row
            // 0, slot -5 is column 0 of row 1, and the plus place is index 5, column 1 of row 1.
            int nbPlace = equipment.SizeOfBag() + 1;
            int nbLine = (nbPlace + 3) / 4;
            for (int i = 0; i < equipment.SizeOfBag(); i++)
            {
                // Place i shows the i-th item that takes room, or an empty slot once the items run
                // out; items beyond SizeOfBag() places get no slot.
                DrawSlot(-1 - i, THelperRect.GridRect(rectBag, 4, nbLine, 0.01f, i % 4, i / 4).SquareCenter(),
                    i < itemList.Count ? itemList[i] : null, TConst.GetSingleton().Image.Unit.EquipmentIconEmpty, displayHint);
            }
            // rectPlusButton is returned even when PrepareGUI adds no bag plus button.
            rectPlusButton = THelperRect.GridRect(rectBag, 4, nbLine, 0.01f, (nbPlace - 1) % 4, (nbPlace - 1) / 4);
        }

        private void OnSlotClicked(int slotId, TArtifactInstance artifactInstance)
        {
            m_AvatarEquipmentViewer.OnArtifactSelected(slotId, artifactInstance);
        }

        #endregion
    }
}
