/*
 * Offers diamond packs for in-app purchase on Android in a modal dialog. The constructor sorts the
 * loader's product list by euro price, keeps the products flagged for Android in the current
 * campaign, and lays them out as lines of a radio-button group. Selecting a line records the
 * product, shows its artifact if it grants one, and enables Buy. Buy then hands that product's
 * item key to AndroidPurchases. The header text differs depending on whether the dialog is opened
 * by choice or because the player lacks diamonds.
 */
using Common.Avatar;
using Common.Protocol;
using Common.World;
using InGameGUI;
using Loader;
using Message.Product;
using Player;
using Player.Avatar;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Controls
{
	public class TBuyDiamondDialog : TDialogModal, IOnMessageReceived, IComparer<TMsgStructProduct>
	{
		public TBuyDiamondDialog(TScene scene, TAvatarContainer avatarContainerOrNull = null, bool isVolontary = false) :
			base(scene, EQuantityStyle.None, EQuantityStyle.Visible, false, false, avatarContainerOrNull)
		{
            // Both the group's own selection callback and each line's callback route to
            // OnSelected.
            m_RadioButtonGroup = new TRadioButtonGroup<TFastBuyProductLine>(THelperRect.CreateRect(0.1f, 0.15f, 0.7f, 0.34f), delegate (TFastBuyProductLine theFast)
            {
                OnSelected(theFast);
            });
			AddControl(m_RadioButtonGroup);
			TLabel label = new TLabel(THelperRect.CreateRect(0.1f, 0.7f, 0.7f, 0.05f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Google Play will convert the price into your local currency", new object[0]), "SmallText");
			AddControl(label);
			if (isVolontary)
			{
				TLabel tlabel = new TLabel(THelperRect.CreateRect(0.1f, 0f, 0.7f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy Diamonds?", new object[0]));
				AddControl(tlabel);
			}
			else
			{
				TLabel control = new TLabel(THelperRect.CreateRect(0.1f, 0f, 0.7f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "You don't have enough Diamonds. You can get Diamonds during the game (finishing maps, accomplishing achievements, playing casino), or you can buy some. Do you want to buy some?", new object[0]));
				AddControl(control);
			}
			m_ButtonBuy = new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.61f, 0.5f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy", new object[0]), delegate ()
			{
				OnBuy();
			});
			AddControl(m_ButtonBuy);
			// Buy stays disabled until a product is chosen, so OnBuy never runs with a null
			// product; if no product matches, Buy never becomes enabled.
			m_ButtonBuy.IsEnabled = false;
			// This hidden label reserves the area where the selected product's artifact detail is
			// placed.
			m_LabelHidden = new TLabel(THelperRect.CreateRect(0.1f, 0.5f, 0.49f, 0.2f), string.Empty);
			m_LabelHidden.IsHidden = true;
			AddControl(m_LabelHidden);
			AddControl(new TButton(THelperRect.CreateButtonRect(THelperRect.CreateRect(0.61f, 0.6f, 0.2f, 0.1f)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Close", new object[0]), delegate ()
			{
				Close();
			}));
			Modal.CenterAllControl(true);
			// The shared list is sorted in place, ascending by PriceEuro through Compare, so its
			// order changes for every other user of the list. List.Sort is not stable, so products
			// with equal prices may swap places.
			TLoaderSingleton.GetSingleton().RessourceLoader.ProductList.Sort(this);
			// The first pass counts the matching products so that GridRect can split the group
			// into a num by 1 grid; the second pass gives each product its own cell index.
			int num = 0;
			foreach (TMsgStructProduct tmsgStructProduct in TLoaderSingleton.GetSingleton().RessourceLoader.ProductList)
			{
				if (tmsgStructProduct.IsInAndroid && tmsgStructProduct.IdCampaign == TStorageSingleton.GetSingleton().IdCampaign)
				{
					num++;
				}
			}
			if (num > 0)
			{
				int num2 = 0;
				foreach (TMsgStructProduct msgStructProduct in TLoaderSingleton.GetSingleton().RessourceLoader.ProductList)
				{
					// This filter must match the counting pass, or the cell indices would not fit
					// the grid size.
					if (msgStructProduct.IsInAndroid && msgStructProduct.IdCampaign == TStorageSingleton.GetSingleton().IdCampaign)
					{
                        TFastBuyProductLine fast = new TFastBuyProductLine(THelperRect.GridRect(this.m_RadioButtonGroup.MyRect, num, 1, 0.003f, num2, 0), msgStructProduct, delegate (TFastBuyProductLine theFast)
						{
							this.OnSelected(theFast);
						});
                        this.m_RadioButtonGroup.AddButton(fast);
						num2++;
					}
				}
			}
		}

		private void OnSelected(TFastBuyProductLine fastBuyProductLine)
		{
			m_MsgStructProduct = fastBuyProductLine.MsgStructProduct;
			// The previous product's artifact panel is removed first, so at most one panel is
			// shown.
			if (m_ArtifactDetail != null)
			{
				RemoveControl(m_ArtifactDetail);
				m_ArtifactDetail = null;
			}
			// A detail panel appears only for a nonzero artifact id that the loader resolves;
			// otherwise, the reserved area stays empty.
			if (m_MsgStructProduct.IdArtifact != 0)
			{
				TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact_IFP(m_MsgStructProduct.IdArtifact, null);
				if (artifact != null)
				{
					m_ArtifactDetail = new Controls.TArtifactDetail(m_LabelHidden.MyRect, new TArtifactInstance(m_MsgStructProduct.IdArtifact));
					AddControl(m_ArtifactDetail);
				}
			}
			m_ButtonBuy.IsEnabled = true;
		}

		private void OnBuy()
		{
            AndroidPurchases.PurchaseItem(m_MsgStructProduct.KongregateItemKey);
        }

        public void OnMessageReceived(TMessage message)
		{
        }

		/// <summary>
		/// Products are ordered by PriceEuro ascending, so a 0.99 product sorts before a 4.99 one.
		/// </summary>
		public int Compare(TMsgStructProduct x, TMsgStructProduct y)
		{
			return x.PriceEuro.CompareTo(y.PriceEuro);
		}

		private TArtifactDetail m_ArtifactDetail;

		private TLabel m_LabelHidden;

		private TMsgStructProduct m_MsgStructProduct;

		private TButton m_ButtonBuy;

		private TRadioButtonGroup<TFastBuyProductLine> m_RadioButtonGroup;
	}
}
