/*
 * Modal dialog that lists the user's pending gifts and moves one of them into the avatar's
 * equipment. Draw rebuilds every control. It first asks the loader for each gift's artifact, and
 * if any is not loaded yet it shows only a loading label. OnArtifactLoaded calls Draw again once
 * loading completes. Selecting a gift shows the add button. Add updates the equipment, sends a
 * cancel for that gift and a request for the new gift list, then closes. When the list reply
 * arrives with gifts still pending, OnMessageReceived opens a new dialog for them.
 */
using System;
using System.Globalization;
using Client.Loader;
using Common.Avatar;
using Common.Generic;
using Common.Protocol;
using Common.World;
using Loader;
using Message.Ressource;
using Message.User;
using Player;
using Player.Avatar;
using UnityEngine;

namespace Controls
{
    /// <summary>
    /// A dialog to add the available gifts to the equipment
    /// </summary>
    public class TAddGiftDialog : TDialogModal, IOnMessageReceived, IOnArtifactLoaded
    {
        /// <summary>
        /// Avatar whose equipment receives the gift; it is also passed to any follow-up dialog.
        /// </summary>
        private TAvatarContainer m_AvatarContainer;
        private TList<TMsgStructGift> m_GiftList;
        /// <summary>
        /// Gift chosen by the user. It is set only by OnSelected, and Add reads it.
        /// </summary>
        private TMsgStructGift m_MsgStructGift;

        /// <summary>
        /// Created only when every non-gold gift fits in the equipment. It stays null otherwise,
        /// which makes OnSelected a no-op.
        /// </summary>
        private TButton m_ButtonAdd;
        private TImageViewer m_ImageViewer;
        private TLabel m_Label;
        private TLabel m_LabelQuestion;

        /// <summary>
        /// instantiate
        /// </summary>
        public TAddGiftDialog(TScene scene, TAvatarContainer avatarContainer, TList<TMsgStructGift> giftList)
            : base(scene, EQuantityStyle.None, EQuantityStyle.None, false, false, avatarContainer)
        {
            m_AvatarContainer = avatarContainer;
            m_GiftList = giftList;
            Draw();
        }

        /// <summary>
        /// Called from the constructor and from every artifact-loaded notification, so it must
        /// rebuild the layout from scratch each time.
        /// </summary>
        private void Draw()
        {
            // Removes the previous build so that repeated calls do not stack duplicate controls.
            Modal.ClearControls();
            Rect rect = InGameGUI.THelperRect.CreateRect(0.2f, 0.2f, 0.7f, 0.6f);
            AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0, 1, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Available Gifts")));

            bool isLoading = false;
            // Passes this as the listener. A null result means the artifact is still loading, and
            // the dialog is redrawn when it arrives.
            for (int i = 0; i < m_GiftList.Count; ++i)
            {
                TArtifact userGift = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(m_GiftList[i].IdArtifact, this);
                if(userGift == null)
                {
                    isLoading = true;
                }
            }

            if (!isLoading)
            {
                bool isEnough = true;
                // Places each gift in its own cell of a single row with Count columns, and puts
                // the gift's quantity label in a matching row below it.
                for (int i = 0; i < m_GiftList.Count; ++i)
                {
                    Rect rectButton = InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.GridRect(InGameGUI.THelperRect.SubRect(rect, 0, 0.3f, 1, 0.3f), m_GiftList.Count, 1, 0.01f, i, 0));
                    // Copies the gift into a local so each button's delegate captures its own gift
                    // rather than the shared loop index.
                    TMsgStructGift msgStructGift = m_GiftList[i];
                    AddControl(new TButton(rectButton, TConst.GetSingleton().Image.Unit.EquipmentIconEmpty, delegate () { OnSelected(msgStructGift); }));
                    TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(msgStructGift.IdArtifact);
                    AddControl(new TArtifactViewer(InGameGUI.THelperRect.Grow(rectButton, -2f), new TArtifactInstance(artifact.Id), artifact.Id != TArtifactConst.GOLD));
                    AddControl(new TLabel(InGameGUI.THelperRect.GridRect(InGameGUI.THelperRect.SubRect(rect, 0, 0.6f, 1, 0.1f), m_GiftList.Count, 1, 0.01f, i, 0), msgStructGift.Quantity.ToString(CultureInfo.InvariantCulture)));
                    // Gold is exempt from the capacity check. Any other gift that cannot be added
                    // to the current equipment switches the dialog to the "no space" layout.
                    if (artifact.Id != TArtifactConst.GOLD)
                    {
                        if (!artifact.CanAddToEquipment(new TArtifactInstance(artifact.Id), m_AvatarContainer.Equipment, TLoaderSingleton.GetSingleton().RessourceLoader))
                        {
                            isEnough = false;
                        }
                    }
                }
                if (isEnough)
                {
                    AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rect, 0.75f, 0.9f, 0.25f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Cancel"), delegate ()
                    {
                        Close();
                    }));

                    m_ButtonAdd = new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rect, 0.3f, 0.9f, 0.43f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Add to Equipment"), delegate ()
                    {
                        Add();
                    });
                    // Hidden until a gift is selected, so Add always runs with m_MsgStructGift
                    // set.
                    m_ButtonAdd.IsHidden = true;
                    AddControl(m_ButtonAdd);

                    m_LabelQuestion = new TLabel(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rect, 0, 0.9f, 0.7f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Select an item to Add"));
                    AddControl(m_LabelQuestion);

                    // The selected gift's preview image and quantity label start hidden;
                    // OnSelected fills and shows them in place of the prompt.
                    m_ImageViewer = new TImageViewer(InGameGUI.THelperRect.SquareCenter(InGameGUI.THelperRect.SubRect(rect, 0.1f, 0.9f, 0.15f, 0.1f)), TImageConst.Transparent);
                    m_ImageViewer.IsHidden = true;
                    AddControl(m_ImageViewer);

                    m_Label = new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0.9f, 0.1f, 0.1f), String.Empty);
                    m_Label.IsHidden = true;
                    AddControl(m_Label);

                }
                else
                {
                    // In this branch no add button exists, so the gift buttons above do nothing
                    // when clicked.
                    AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0.75f, 1, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "No space left in your bag to add this gift")));
                    AddControl(new TButton(InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(rect, 0.35f, 0.9f, 0.3f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Close"), delegate ()
                    {
                        Close();
                    }));

                }
            }
            else
            {
                AddControl(new TLabel(InGameGUI.THelperRect.SubRect(rect, 0, 0.9f, 1, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(IsTranslated: true, I18NPattern: "Loading...")));
            }
            // Centers the controls once they have all been added, whichever branch was taken.
            Modal.CenterAllControl(true);
        }

        /// <summary>
        /// Records the chosen gift and swaps the "Select an item" prompt for its image, its
        /// quantity and the add button.
        /// </summary>
        private void OnSelected(TMsgStructGift msgStructGift)
        {
            if (m_ButtonAdd == null)
            {
                return;
            }
            m_MsgStructGift = msgStructGift;
            m_ButtonAdd.IsHidden = false;
            m_ImageViewer.IsHidden = false;
            m_Label.IsHidden = false;
            m_LabelQuestion.IsHidden = true;

            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_MsgStructGift.IdArtifact);
            m_ImageViewer.IdImageVer = artifact.IdImageVerOnGround;
            m_Label.Text = m_MsgStructGift.Quantity.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds the selected quantity to a copy of the equipment and assigns that copy to the
        /// avatar.
        /// </summary>
        private void Add()
        {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_MsgStructGift.IdArtifact);
            TEquipment newEquipment = m_AvatarContainer.Equipment.CloneAndAddArtifact(new TArtifactInstance(artifact.Id), artifact, m_MsgStructGift.Quantity);
            m_AvatarContainer.SetEquipment(newEquipment);
 
            // Asks for this gift to be cancelled by its user-gift id, then requests the refreshed
            // gift list for the current campaign. Both replies come back to this dialog through
            // OnMessageReceived.
            TMessageCancelUserGift message = new TMessageCancelUserGift();
            message.UserGiftId = m_MsgStructGift.IdUserGift;
            TStorageSingleton.GetSingleton().SendDataAsync(this, message);
            TMessageGetUserGiftList message2 = new TMessageGetUserGiftList();
            message2.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
            TStorageSingleton.GetSingleton().SendDataAsync(this, message2);

            Close();
        }

        /// <summary>
        /// When an item has been loaded
        /// </summary>
        public void OnArtifactLoaded(int idArtifact)
        {
            Draw();
        }

        /// <summary>
        /// Opens another dialog when gifts remain. An empty list ends the chain, and any other
        /// message type is ignored.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetUserGiftList)
            {
                TMessageGetUserGiftList messageGetUserGiftList = message as TMessageGetUserGiftList;
                if (messageGetUserGiftList.GiftList.Count > 0)
                {
                    new TAddGiftDialog(TScene.CurrentScene, m_AvatarContainer, messageGetUserGiftList.GiftList);
                }
            }
        }
    }
}
