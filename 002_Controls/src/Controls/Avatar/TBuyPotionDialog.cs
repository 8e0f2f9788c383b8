/*
 * A modal dialog sells an artifact in three diamond-priced packs and applies the purchase to the
 * avatar once the server replies. The constructor lays out a title, the artifact's documentation,
 * three offer lines and a Close button. Each line's Buy button calls Buy with that pack's total
 * units and paid cost. Buy checks the cached diamond balance, sends a spend message with this
 * dialog as receiver, disables the GUI and stores the unit count in m_Quantity. OnMessageReceived
 * then adds that many artifacts to a cloned equipment, heals a unit avatar, re-enables the GUI and
 * closes.
 */
using UnityEngine;
using InGameGUI;
using Player;
using Common.Avatar;
using Common.Interface;
using Common.World;
using Message.User;
using Player.Avatar;
using Message.Ressource;
using Common.Protocol;

namespace Controls.Avatar
{
    //===========================================================================

    public class TBuyPotionDialog : TDialogModal, IOnMessageReceived
    {
        TAvatarContainer m_AvatarContainer;
		TArtifact m_Artifact;
		/// <summary>
		/// Total units of the pending purchase, free units included. Buy sets it and
		/// OnMessageReceived reads it to know how many artifacts to add.
		/// </summary>
		int m_Quantity = 0;

        public TBuyPotionDialog(TScene scene, TAvatarContainer avatarContainer, TArtifact artifact)
            :
            base(scene, EQuantityStyle.None, EQuantityStyle.WithPlus, false, false, avatarContainer)
        {
            m_AvatarContainer = avatarContainer;
			m_Artifact = artifact;
            Rect rect = THelperRect.CreateRect(0.2f, 0.2f, 0.7f, 0.45f);

			AddControl(new TLabel(THelperRect.SubRect(rect, 0.0f, 0.0f, 0.6f,0.2f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy {0}", Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey))));

			Rect rectDoc = THelperRect.SubRect(rect, 0.6f, 0.0f, 0.4f, 0.2f);
			AddControl(new TBox(THelperRect.Grow(rectDoc,5)));
			{
				TInterfaceBuilder interfaceBuilder = artifact.GetDoc(Loader.TLoaderSingleton.GetSingleton().RessourceLoader, true, true);
				ConcreteInterfaceBuilder.TConcreteInterfaceBuilder concreteInterfaceBuilder = interfaceBuilder.CreateConcreteInterfaceBuilder<ConcreteInterfaceBuilder.TConcreteInterfaceBuilder>();
				this.AddControl(new TConcreteInterfaceBuilderViewer(rectDoc, concreteInterfaceBuilder, interfaceBuilder, 1, false));
			}

			// The three offers are 1 paid, 5 paid plus 5 free, and 30 paid plus 70 free. With
			// PriceInGame 10, the last line costs 300 diamonds and grants 100 artifacts.
			PrepareLine(THelperRect.SubRect(rect, 0, 0.25f, 1f, 0.25f), 1, artifact.PriceInGame, 0);
			PrepareLine(THelperRect.SubRect(rect, 0, 0.50f, 1f, 0.25f), 5, artifact.PriceInGame, 5);
			PrepareLine(THelperRect.SubRect(rect, 0, 0.75f, 1f, 0.25f), 30, artifact.PriceInGame, 70);

			// For a unit avatar, a note says the purchase also heals, matching the Heal call in
			// OnMessageReceived, and Close moves right to make room. Otherwise Close is centred
			// alone.
			if (m_AvatarContainer.IsUnit())
			{
				AddControl(new TLabel(THelperRect.CreateRect(0.2f, 0.65f, 0.5f, 0.1f), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Bonus: your Avatar will be healed")));
				AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.7f, 0.65f, 0.2f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
			}
			else
			{
				AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.45f, 0.65f, 0.2f, 0.1f)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close"), Close));
			}
			// Runs after every control is added, so the whole layout is centred together.
			Modal.CenterAllControl();
        }

		/// <summary>
		/// The line puts the artifact image in a square on the left, then splits the remaining area
		/// 40/30/30 among the quantity label, the price and the Buy button. Only the paid quantity
		/// is charged (quantity * price), while the lambda passes quantity + freeQuantity as the
		/// units to grant.
		/// </summary>
		void PrepareLine(Rect rectLine, int quantity, int price, int freeQuantity)
		{
			Rect rest;
			AddControl(new TImageViewer(THelperRect.SubRectSquaredLeft(rectLine, out rest), m_Artifact.IdImageVer));
			if (freeQuantity == 0)
			{
				AddControl(new TLabel(THelperRect.SubRect(rest, 0, 0, 0.4f, 1), quantity.ToString()));
			}
			else
			{
				AddControl(new TLabel(THelperRect.SubRect(rest, 0, 0, 0.4f, 1), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "{0} + {1} Free", quantity, freeQuantity)));
			}
			AddControl(new TTextAndPrice(THelperRect.SubRect(rest, 0.4f, 0, 0.3f, 1), null, quantity * price, true, false));
			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.SubRect(rest, 0.7f, 0, 0.3f, 1)), Loader.TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy"), () => Buy(quantity + freeQuantity, quantity * price)));
		}

		void Buy(int quantity, int price)
		{
			// Uses the locally stored balance. When it is too low, no message is sent and the
			// diamond purchase dialog opens instead.
			if (TStorageSingleton.GetSingleton().UserData.Diamond >= price)
			{
				TMessageSpendUserDiamond msg = new TMessageSpendUserDiamond();
				msg.AvatarId = m_AvatarContainer.IdOrZero;
				msg.Diamond = price;
				msg.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
				msg.UserId = TStorageSingleton.GetSingleton().UserAuth.UserId;
				msg.TargetProductIndex = m_Artifact.Id;
				msg.TargetProductType = TTargetProductTypeConst.POTION;
				TStorageSingleton.GetSingleton().SendDataAsync(this, msg);
				// The GUI stays disabled until OnMessageReceived handles the reply and turns it
				// back on.
				Modal.Scene.IsGUIDisabled = true;
				m_Quantity = quantity;
			}
			else
			{
				new TBuyDiamondDialog(TScene.CurrentScene, m_AvatarContainer);
			}
		}

        #region IOnMessageReceived Members

        public void OnMessageReceived(TMessage message)
        {
			if (message is TMessageSpendUserDiamond)
			{
				// Only the spend reply is handled. The diamond balance is reloaded because the
				// server has just debited it.
				TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
//break reference
				TEquipment equipment = Common.ODX.TODX.GetSingleton().Clone<TEquipment>(m_AvatarContainer.Equipment);
				// Each call returns a new equipment holding one more artifact, so a 5 + 5 pack
				// makes ten calls.
				for (int i = 0; i < m_Quantity; i++)
				{
					equipment = equipment.CloneAndAddArtifact(new TArtifactInstance(m_Artifact.Id), m_Artifact, 1);
				}
				// The rebuilt equipment replaces the avatar's equipment in a single call, after
				// all artifacts are added.
				m_AvatarContainer.SetEquipment(equipment);
				if (m_AvatarContainer.IsUnit())
				{
					m_AvatarContainer.Heal();
				}
				Modal.Scene.IsGUIDisabled = false;
				Close();
			}
        }

        #endregion
    }
    //===========================================================================
}
