/*
 * Shows a dealer's lottery: a radio list of draw types from the dealer's RandomList on the left
 * and, on the right, the selected draw's icon, its level-scaled price and a Spin button. A spin
 * picks a random eligible artifact from the dealer's price list and raises it to the avatar's
 * echelon. It then rolls the artifact's quality from the draw's percentages, adds it to the
 * equipment while removing the gold, logs the transaction and shows the win. Draw rebuilds the
 * list only when the tab is shown or when bag space appears or disappears, and both of those paths
 * reset the selection.
 */
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Protocol;
using Common.World;
using InGameGUI;
using Loader;
using Message.Avatar;
using Message.Interface;
using Message.Ressource;
using Player;
using Player.Avatar;
using Player.Helper;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// Lottery Tab in B.A.B.A.
    /// </summary>
    public class TLotteryTab : TTab
    {
        #region Members
        private TAvatarContainer m_AvatarContainer;
        /// <summary>
        /// Whether the last Draw found free bag space; OnGUI compares it with the current state to
        /// decide when to rebuild.
        /// </summary>
        private bool m_IsAllowed;
        /// <summary>
        /// Selected draw type; null means nothing is selected and Spin is drawn disabled.
        /// </summary>
        private TMsgStructDealerRandom m_MsgStructDealerRandom;
        private TRadioButtonGroup<TDealerRandomLine> m_RadioButtonGroup;
        /// <summary>
        /// Key into DealerDataDico for the dealer whose lists and id are used here.
        /// </summary>
        private int m_DealerId;
        #endregion

        #region Constructors
        public TLotteryTab(Rect rect, TAvatarContainer avatarContainer, int dealerId)
            : base(rect)
        {
            m_DealerId = dealerId;
            m_AvatarContainer = avatarContainer;
            m_MsgStructDealerRandom = null;
        }
        #endregion

        #region Methods
        public override void OnShow()
        {
            base.OnShow();
            // The selection is dropped each time the tab is shown, because Draw recreates the
            // radio group with nothing selected.
            m_MsgStructDealerRandom = null;
            Draw();
        }

        /// <summary>
        /// Callback from the radio group that only records the choice; the right-hand panel is
        /// painted each frame by OnGUI.
        /// </summary>
        private void OnSelected(TDealerRandomLine dealerRandomLine)
        {
            m_MsgStructDealerRandom = dealerRandomLine.MsgStructDealerRandom;
        }

        private void Draw()
        {
            ClearControls();
            // With no free bag slot, the list is replaced by a message, so no draw can be chosen.
            if (m_AvatarContainer.Equipment.AvailableSizeOfBag(TLoaderSingleton.GetSingleton().RessourceLoader) > 0)
            {
                Rect leftRect = THelperRect.SubRect(MyRect, 0.0f, 0.0f, 0.7f, 1f);
                m_RadioButtonGroup = new TRadioButtonGroup<TDealerRandomLine>(leftRect, OnSelected);
                AddControl(m_RadioButtonGroup);
                m_IsAllowed = true;

                int lineIndex = 0;
                foreach (TMsgStructDealerRandom msgStructDealerRandom in TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].RandomList)
                {
                    // GridRect lays the entries out as a single column of RandomList.Count rows,
                    // and lineIndex picks each entry's row.
                    Rect lineRect = THelperRect.GridRect(leftRect, 1, TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].RandomList.Count, 0.03f, 0, lineIndex);
                    m_RadioButtonGroup.AddButton(new TDealerRandomLine(lineRect, m_AvatarContainer, msgStructDealerRandom), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Select"), THelperRect.CreateButtonRect(THelperRect.SubRect(lineRect, 0.7f, 0.6f, 0.3f, 0.4f)));
                    lineIndex++;
                }
                AddControl(new TLabel(THelperRect.SubRect(MyRect, 0.7f, 0f, 0.3f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Only improved items sold by dealer can be won here"), "SmallText"));
            }
            else
            {
                m_IsAllowed = false;
                AddControl(new TLabel(MyRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "No space left in your bag!")));
            }
        }

        protected override void OnGUI()
        {
            base.OnGUI();

            // Rebuilds only when bag availability flips, for example when a win fills the last
            // free slot; the selection is cleared at the same time.
            if (m_IsAllowed != m_AvatarContainer.Equipment.AvailableSizeOfBag(TLoaderSingleton.GetSingleton().RessourceLoader) > 0)
            {
                m_MsgStructDealerRandom = null;
                Draw();
            }

            // Right column shrunk by Grow(-3); the Spin button takes its bottom 10%.
            Rect rightRect = THelperRect.Grow(THelperRect.SubRect(MyRect, 0.7f, 0.0f, 0.3f, 1f), -3);
            Rect spinRect = THelperRect.CreateButtonRect(THelperRect.SubRect(rightRect, 0.0f, 0.9f, 1.0f, 0.1f));

            if (m_MsgStructDealerRandom != null)
            {
                THelperGUI.Image(THelperRect.SquareCenter(THelperRect.SubRect(MyRect, 0.7f, 0.2f, 0.3f, 0.5f)), m_MsgStructDealerRandom.Icon);

                // The price is the draw's base price scaled by the echelon derived from the avatar
                // level, and the same echelon is applied to the won artifact.
                int echelon = THelperArtifact.LevelToEchelon(m_AvatarContainer.Level);
                int price = THelperArtifact.MultiplyPriceWithEchelon(m_MsgStructDealerRandom.Price, echelon);
                TTextAndPrice.Draw(THelperRect.SubRect(MyRect, 0.7f, 0.7f, 0.3f, 0.2f), null, price, false, false);

                if (InGameGUI.THelperGUI.Button(spinRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Spin")))
                {
                    // With too little gold, the buy-gold dialog opens instead of a spin.
                    if (price <= m_AvatarContainer.Equipment.GoldQuantity())
                    {
                        TArtifact artifact = null;
                        TList<TMsgStructArtifactPrice> artifactPriceList = TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].PriceList(m_AvatarContainer);
                        // Draws uniformly from the dealer's price list for this avatar and keeps
                        // only artifacts that are droppable, not unique per player and able to
                        // carry a rare bonus; the loop ends only when such an artifact is drawn.
                        while (true)
                        {
                            int indexArtifactPrice = TSuper.RandomIntBetweenZeroAnd(artifactPriceList.Count);
                            artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactPriceList[indexArtifactPrice].IdArtifact);
                            if (!artifact.IsUniqueForPlayer && !artifact.CantBeDropped && artifact.CanProvideRareBonus())
                            {
                                break;
                            }
                        }
                        TArtifactInstance artifactInstance = new TArtifactInstance(artifact.Id);
                        // Raises the new instance to the echelon, passing a fresh random integer.
                        artifactInstance.IncreaseWithEchelon(artifact, echelon, TSuper.RandomIntBetweenZeroAnd(100000000), true);

                        EArtifactInstanceQuality quality;
                        // percent is 0-99 and the draw's percentages act as cumulative thresholds:
                        // with Epic 5, Rare 15 and Uncommon 30, 0-4 gives Epic, 5-19 Rare, 20-49
                        // Uncommon and 50-99 Common.
                        int percent = TSuper.RandomIntBetweenZeroAnd(100);
                        if (percent < m_MsgStructDealerRandom.PercentEpic)
                        {
                            quality = EArtifactInstanceQuality.Epic;
                        }
                        else if (percent < m_MsgStructDealerRandom.PercentEpic + m_MsgStructDealerRandom.PercentRare)
                        {
                            quality = EArtifactInstanceQuality.Rare;
                        }
                        else if (percent < m_MsgStructDealerRandom.PercentEpic + m_MsgStructDealerRandom.PercentRare + m_MsgStructDealerRandom.PercentUncommon)
                        {
                            quality = EArtifactInstanceQuality.Uncommon;
                        }
                        else
                        {
                            quality = EArtifactInstanceQuality.Common;
                        }

                        artifactInstance.IncreaseWithRandomRareBonus(artifact, quality, TSuper.RandomIntBetweenZeroAnd(100000000), true);

                        // The artifact is added before the gold is removed, each on a new clone,
                        // and the result is stored with a single SetEquipment call.
                        TEquipment equipment = m_AvatarContainer.Equipment.CloneAndAddArtifact(artifactInstance, artifact, 1);
                        equipment = equipment.CloneAndRemoveArtifact(new TArtifactInstance(TArtifactConst.GOLD), price);
                        m_AvatarContainer.SetEquipment(equipment);

                        //Need message to write information in database
                        TMessageLogAvatarTransactionAsync message = new TMessageLogAvatarTransactionAsync();
                        // Logged under the LOTTERY id with the positive price and Level -1, unlike
                        // the negated price of a sale.
                        message.IdArtifactOrZero = TArtifactConst.LOTTERY;
                        message.IdUnitTypeVerOrZero = 0;
                        message.IdAvatar = m_AvatarContainer.IdOrZero;
                        message.Location = TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].DealerId;
                        message.Price = price;
                        message.Level = -1;

                        TStorageSingleton.GetSingleton().FireMessageAsync(message);

                        new TDealerRandomWinDialog(TScene.CurrentScene, artifactInstance);

                        TStorageSingleton.GetSingleton().SendFireQueries_IFN(true);
                    }
                    else
                    {
                        new TBuyGoldDialog(TScene.CurrentScene, m_AvatarContainer, false);
                    }
                }
            }
            else
            {
                // Without a selection, Spin uses the disabled style and its click result is
                // ignored.
                THelperGUI.Button(spinRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Spin"), "DisabledButton");
            }
        }
        #endregion
    }
}
