/*
 * Builds the equipment page of a character information tab: the avatar's combat view on the left,
 * with potion slots, an equipment viewer and a single sell-or-drop zone on the right. Dragging an
 * artifact from the equipment viewer onto that zone calls OnDrop, which either drops the artifact
 * into the world or asks for a sale confirmation. The artifact awaiting confirmation is held in a
 * field between OnDrop and OnConfirmSell. A confirmed sale swaps the artifact for gold in a cloned
 * equipment, stores it on the avatar container and logs the transaction asynchronously.
 */
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;
using InGameGUI;
using Loader;
using Message.Avatar;
using Message.Ressource;
using Platform.Kongregate;
using Player;
using Player.Avatar;
using Player.Helper;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// Equipment Tab in Character Information dialog box.
    /// </summary>
    public class TEquipmentTab : TTab
    {
        #region Members
        /// <summary>
        /// Shared with the child controls; every equipment change made here is written back through
        /// its SetEquipment.
        /// </summary>
        private TAvatarContainer m_AvatarContainer;
        /// <summary>
        /// Set by OnDrop when a sale is proposed and read back in OnConfirmSell, which clears it
        /// whether or not the sale is confirmed.
        /// </summary>
        private TArtifactInstance m_ArtifactInstanceToSell;
        /// <summary>
        /// Together with IsUnit, decides between drop and sell behaviour, both when the layout is
        /// built and again in OnDrop.
        /// </summary>
        private bool m_AllowSell;
        #endregion

        #region Constructors
        public TEquipmentTab(Rect rect, TAvatarContainer avatarContainer, bool allowSell)
            : base(rect)
        {
            m_AvatarContainer = avatarContainer;
            m_AllowSell = allowSell;

            AddControl(new TAvatarCombat(THelperRect.SubRect(MyRect, 0, 0, 0.4f, 1), m_AvatarContainer));

            // Square centred in the cell spanning 85-100% of the width and 72-90% of the height;
            // the same rect is registered as a drop target below, which makes it the working sell
            // or drop zone.
            Rect sellRect = THelperRect.SquareCenter(THelperRect.SubRect(MyRect, 0.85f, 0.72f, 0.15f, 0.18f));
            // A unit that may not sell gets a trash icon and a Drop caption; every other case,
            // including non-unit containers, gets the sell icon and caption.
            if (m_AvatarContainer.IsUnit() && !m_AllowSell)
            {
                //Trash
                TButton trashButton = new TButton(sellRect, TConst.GetSingleton().Image.InGameGUI.TrashIcon, delegate
                                                                                                                  {
                                                                                                                  });
                // Its click handler is empty; the action happens when an artifact is dropped onto
                // sellRect, not on a click.
                AddControl(trashButton);

                AddControl(new TLabel(THelperRect.SubRect(MyRect, 0.85f, 0.9f, 0.15f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Drop"), "ItalicText"));
            }
            else
            {
                //Sell
                TButton sellButton = new TButton(sellRect, TConst.GetSingleton().Image.InGameGUI.SellIcon, delegate
                                                                                                               {
                                                                                                               });
                AddControl(sellButton);

                AddControl(new TLabel(THelperRect.SubRect(MyRect, 0.85f, 0.9f, 0.15f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Sell"), "ItalicText"));
            }

            //Effect slots
            TPotionBuySlots potionBuySlots = new TPotionBuySlots(THelperRect.SubRect(MyRect, 0.4f, 0.72f, 0.45f, 0.28f), m_AvatarContainer);
            AddControl(potionBuySlots);

            //Equipment
            TAvatarEquipmentViewer equipment = new TAvatarEquipmentViewer(MyRect, THelperRect.SubRect(MyRect, 0.4f, 0f, 0.6f, 0.35f), THelperRect.SubRect(MyRect, 0.4f, 0.37f, 0.6f, 0.33f), true, false, null, true, avatarContainer, null, true);
            AddControl(equipment);
            // Registers OnDrop for sellRect; the viewer calls it with the slot id and the dragged
            // artifact instance.
            equipment.AdditionalDropTargetList.Add(new TPair<Rect, System.Action<int, TArtifactInstance>>(sellRect, OnDrop));
        }
        #endregion

        #region Methods
        protected override void OnGUI()
        {
            base.OnGUI();
        }

        /// <summary>
        /// On drop artifact in sell zone.
        /// </summary>
        /// <param name="slotId">Slot id.</param>
        /// <param name="artifactInstance">Dropped artifact instance.</param>
        private void OnDrop(int slotId, TArtifactInstance artifactInstance)
        {
            // Artifacts flagged unique for the player or not droppable skip both branches, so
            // dropping them on the zone has no effect.
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);
            if (!artifact.IsUniqueForPlayer && !artifact.CantBeDropped)
            {
                // Same test as in the constructor, so the behaviour matches the icon shown.
                if (m_AvatarContainer.IsUnit() && !m_AllowSell)
                {
                    //Drop
                    TEquipment equipment = m_AvatarContainer.Equipment;
                    // The equipment is replaced by a clone without the artifact rather than edited
                    // in place, then handed back to the container.
                    TEquipment newEquipment = equipment.CloneAndRemoveArtifact(artifactInstance);
                    m_AvatarContainer.SetEquipment(newEquipment);

                    // Spawn artifact
                    THelperArtifact.SpawnArtifactFromClient(m_AvatarContainer.Unit().UnitClientData, m_AvatarContainer.Unit().World, m_AvatarContainer.Unit().Position2D, artifactInstance, true);
                }
                else
                {
                    //Sell
                    string question;

                    // Kept for OnConfirmSell, which the dialog calls later with the answer.
                    m_ArtifactInstanceToSell = artifactInstance;

                    // Only artifacts that can carry a rare bonus mention their quality; a tier is
                    // added when Echelon is above zero and shown one higher, so Echelon 1 reads as
                    // tier 2/3.
                    if (artifact.CanProvideRareBonus())
                    {
                        if (m_ArtifactInstanceToSell.Echelon > 0)
                        {
                            question = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0} {1}, tier {2}/3?", THelperArtifact.QualityAsString(artifactInstance.Quality(artifact)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey), m_ArtifactInstanceToSell.Echelon + 1);
                        }
                        else
                        {
                            question = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0} {1}?", THelperArtifact.QualityAsString(artifactInstance.Quality(artifact)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey));
                        }
                    }
                    else
                    {
                        question = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0}?", TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey));
                    }
                    // The dialog shows the sell price and passes the yes/no answer to
                    // OnConfirmSell.
                    new TYesNoDialog(TScene.CurrentScene, question, true, GetPriceSellOrZero(m_ArtifactInstanceToSell), false, "OK", "Cancel", OnConfirmSell);
                }
            }
        }

        /// <summary>
        /// Get price when selling an artifact.
        /// </summary>
        /// <param name="artifactInstance">Artifact instance to sell.</param>
        private int GetPriceSellOrZero(TArtifactInstance artifactInstance)
        {
            // The price comes from the dealer entry stored under key 2 in DealerDataDico, computed
            // from the instance and the avatar container.
            int priceSellOrZero = TStorageSingleton.GetSingleton().DealerDataDico[2].GetPriceSell(artifactInstance, m_AvatarContainer);

            return priceSellOrZero;
        }

        /// <summary>
        /// On confirm sell.
        /// </summary>
        private void OnConfirmSell(bool isYes)
        {
            if (isYes)
            {
                // The achievement hook fires before the equipment is changed.
                TStorageSingleton.GetSingleton().AchievementEngine.OnAvatarSellArtifact(TStorageSingleton.GetSingleton().AchievementUserData);

                TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactInstanceToSell.IdArtifact);

                // Recomputed at confirmation instead of reusing the value shown in the dialog.
                int priceSellOrZero = GetPriceSellOrZero(m_ArtifactInstanceToSell);

                TEquipment equipment = m_AvatarContainer.Equipment.CloneAndRemoveArtifact(m_ArtifactInstanceToSell);
                // Gold is added as a quantity equal to the sell price; a 40-gold sale adds 40
                // units of the GOLD artifact to the clone.
                equipment = equipment.CloneAndAddArtifact(new TArtifactInstance(TArtifactConst.GOLD), TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.GOLD), priceSellOrZero);

                m_AvatarContainer.SetEquipment(equipment);

                //Need message to write information in database
                TMessageLogAvatarTransactionAsync message = new TMessageLogAvatarTransactionAsync();
                message.IdArtifactOrZero = m_ArtifactInstanceToSell.IdArtifact;
                message.IdUnitTypeVerOrZero = 0;
                message.IdAvatar = m_AvatarContainer.IdOrZero;
                message.Location = TStorageSingleton.GetSingleton().DealerDataDico[2].DealerId;
                // Logged with the price negated, so that same sale records -40, with the unit type
                // id left at zero.
                message.Price = -priceSellOrZero;
                // Stays -1 for any quality the switch does not list; the listed ones map Common
                // through Legendary onto 0 to 4.
                message.Level = -1;
                EArtifactInstanceQuality quality = m_ArtifactInstanceToSell.Quality(artifact);
                switch (quality)
                {
                    case EArtifactInstanceQuality.Common:
                        message.Level = 0;
                        break;
                    case EArtifactInstanceQuality.Uncommon:
                        message.Level = 1;
                        break;
                    case EArtifactInstanceQuality.Rare:
                        message.Level = 2;
                        break;
                    case EArtifactInstanceQuality.Epic:
                        message.Level = 3;
                        break;
                    case EArtifactInstanceQuality.Legendary:
                        message.Level = 4;
                        break;
                }

                TStorageSingleton.GetSingleton().FireMessageAsync(message);
            }

            // Cleared on both answers; OnDrop sets it again before the next confirmation dialog.
            m_ArtifactInstanceToSell = null;
        }
        #endregion
    }
}
