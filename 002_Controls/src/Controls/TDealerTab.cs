/*
 * Builds a dealer shop tab where an avatar buys artifacts, sells items back for gold, buys potions
 * and pays gold to reroll the special offers. Draw lays out an equipment viewer and a strip of
 * tabs. Picking a bag item, a buyable slot or a potion calls one of the selection handlers, which
 * rebuild the detail pane and store the price and currency in m_Price and m_IsDiamond. Buy, sell
 * and reset buttons open a yes/no dialog. Its callback checks funds again, sets a new equipment
 * object on the avatar container and sends a message through the storage singleton. A diamond
 * purchase disables the scene GUI until OnMessageReceived sees the matching reply.
 */
using System;
using UnityEngine;
using Common.Avatar;
using Common.ODX;
using Message.Avatar;
using Message.Ressource;
using Player;
using Common.Unit;
using Common.World;
using Common.Protocol;
using Common.Generic;
using Common.Game;
using Player.Avatar;
using Message.User;
using Loader;
using Controls.Avatar;
using Player.Helper;

namespace Controls
{
    /// <summary>
    /// Passes itself to SendDataAsync with each outgoing message and handles the diamond-spend
    /// reply in OnMessageReceived.
    /// </summary>
    public class TDealerTab : TTab, IOnMessageReceived
    {
        /// <summary>
        /// Tab strip built by Draw. OnGUI reads its SelectedIndice so the reset controls appear
        /// only with the first tab.
        /// </summary>
        TTabViewerImage    m_TabViewer;
        TAvatarContainer   m_AvatarContainer;
        /// <summary>
        /// Detail pane of the current selection. The buy, sell, drop and potion handlers all read
        /// its ArtifactInstance. ClearDetail sets it to null until the next selection.
        /// </summary>
        TArtifactDetail    m_ArtifactDetail;
        /// <summary>
        /// Gold-side detail controls. In OnBagSelected, m_ButtonBuyGold, m_ImageViewerGold,
        /// m_TextBuyGold and m_TextAndPriceGold hold the sell or value display instead of a
        /// purchase.
        /// </summary>
        TLabel             m_TextBuyGold;
        TTextAndPrice      m_TextAndPriceGold;
        TImageViewer       m_ImageViewerGold;
        TButton            m_ButtonBuyGold;
        /// <summary>
        /// Diamond-side detail controls. Diamond-priced items and potions use them for their only
        /// buy button. Gold-priced items use them for the pay-with-diamonds button.
        /// </summary>
        TLabel             m_TextBuyDiamond;
        TTextAndPrice      m_TextAndPriceDiamond;
        TImageViewer       m_ImageViewerDiamond;
        TButton            m_ButtonBuyDiamond;
        TButton            m_ButtonSell;
        TButton            m_ButtonDrop;
        /// <summary>
        /// Reset controls for the special offers. They are created only when the avatar container
        /// is not a unit and stay null otherwise. They are added to this tab itself, not to the
        /// offers tab, so OnGUI has to hide them by hand.
        /// </summary>
        TTextAndPrice      m_TextAndPriceReset;
        TButton            m_ButtonReset;
        TImageViewer       m_ImageViewerReset;
        TLabel             m_LabelReset;
        /// <summary>
        /// Price of the current selection in its own currency, as stored by OnBuyableSelected or
        /// OnPotionSelected. For gold items this stays the unconverted gold price. ClearDetail sets
        /// it to 0.
        /// </summary>
        Int32              m_Price;
        /// <summary>
        /// True when m_Price is a diamond amount.
        /// </summary>
        Boolean            m_IsDiamond;
        /// <summary>
        /// Written by OnBuy from the button that was pressed and read again by OnConfirmBuy,
        /// because the dialog callback only receives yes or no. ClearDetail does not reset it, but
        /// OnBuy always sets it before it is read.
        /// </summary>
        Boolean            m_ConvertGoldPriceToDiamonds;
        /// <summary>
        /// Key into DealerDataDico for price lists, special offers, resets and transaction logs.
        /// </summary>
        Int32              m_DealerId;

        /// <summary>
        /// Both fields are set before Draw, because Draw and every tab builder read the dealer and
        /// the avatar container.
        /// </summary>
        public TDealerTab(Rect rect, TAvatarContainer avatarContainer, Int32 dealerId) : base(rect)
        {
            m_DealerId      = dealerId;
            m_AvatarContainer = avatarContainer;

            Draw();
        }

        /// <summary>
        /// Column count of the potion grid. The special-offer grid uses NB_COLUMN_SPECIAL_OFFER
        /// columns and 9 / 3 = 3 line slots.
        /// </summary>
        static readonly Int32 NB_COLUMN = 2;
        static readonly Int32 NB_COLUMN_SPECIAL_OFFER = 3;

        /// <summary>
        /// Builds or rebuilds every control of this tab. ClearControls runs first, so the redraw
        /// after a reset does not stack a second copy. The equipment viewer takes the bottom 29%
        /// strip and the left 28% column. It reports bag clicks to OnBagSelected and equipment
        /// changes to OnEquipmentChanged.
        /// </summary>
        void Draw()
        {
            ClearControls();

            TAvatarEquipmentViewer avatarEquipmentViewer = new TAvatarEquipmentViewer(InGameGUI.THelperRect.SubRect(MyRect, 0.0f, 0.71f, 1.0f, 0.29f),
                                                                                      InGameGUI.THelperRect.SubRect(MyRect, 0.00f, 0.00f, 0.28f, 0.53f),
                                                                                      InGameGUI.THelperRect.SubRect(MyRect, 0.00f, 0.55f, 0.28f, 0.45f),
                                                                                      true,
                                                                                      true,
                                                                                      OnBagSelected,
                                                                                      true,
                                                                                      m_AvatarContainer,
                                                                                      OnEquipmentChanged,
                                                                                      false);
            AddControl(avatarEquipmentViewer);

            // The tab strip fills the upper middle area. Its tab icons sit in a row of squares
            // starting at 29% across. Up to six tabs are added below.
            m_TabViewer = new TTabViewerImage(InGameGUI.THelperRect.SubRect(MyRect, 0.28f, 0.1f, 0.72f, 0.5f),
                                              InGameGUI.THelperRect.SubSquare(MyRect, 0.29f, 0.0f, 0.1f, 6.0f),
                                              6,
                                              OnTabChanged);
            AddControl(m_TabViewer);

            // The offers tab must be added first, because OnGUI treats tab index 0 as the offers
            // tab. The reset area passed here is the top-right block at 68% across and 10% high.
            AddTabSpecialOffers(m_TabViewer, InGameGUI.THelperRect.SubRect(MyRect, 0.68f, 0.0f, 0.32f, 0.1f));
            // Each category tab is added only when the dealer's price list holds an artifact of
            // that category, so the tab count varies. Potions always come last.
            AddTabWeapons(m_TabViewer);
            AddTabArmors(m_TabViewer);
            AddTabHelmets(m_TabViewer);
            AddTabGems(m_TabViewer);
            AddTabPotions(m_TabViewer);
        }

        /// <summary>
        /// Runs on each GUI pass after the base class draws. The reset price, image and label are
        /// visible and the button enabled only while tab 0 is selected. The null check covers
        /// avatar containers that are units, for which no reset controls exist.
        /// </summary>
        protected override void OnGUI()
        {
            base.OnGUI();

            if (m_TextAndPriceReset != null)
            {
                m_TextAndPriceReset.IsHidden = m_TabViewer.SelectedIndice != 0;
                m_ImageViewerReset.IsHidden = m_TabViewer.SelectedIndice != 0;
                m_ButtonReset.IsEnabled = m_TabViewer.SelectedIndice == 0;
                m_LabelReset.IsHidden = m_TabViewer.SelectedIndice != 0;
            }
        }

        /// <summary>
        /// Switching tabs drops the detail pane, so a selection made in one tab is not kept in
        /// another.
        /// </summary>
        void OnTabChanged(TControl control)
        {
            ClearDetail();
        }

        /// <summary>
        /// Removes each detail control that exists and nulls its field, then forgets the price and
        /// currency. Every selection handler calls this first, so only one set of detail controls
        /// is shown at a time.
        /// </summary>
        void ClearDetail()
        {
            if (m_ArtifactDetail != null) RemoveControl(m_ArtifactDetail);
            if (m_ImageViewerDiamond != null) RemoveControl(m_ImageViewerDiamond);
            if (m_ImageViewerGold != null) RemoveControl(m_ImageViewerGold);
            if (m_TextAndPriceGold != null) RemoveControl(m_TextAndPriceGold);
            if (m_ButtonBuyGold != null) RemoveControl(m_ButtonBuyGold);
            if (m_TextAndPriceDiamond != null) RemoveControl(m_TextAndPriceDiamond);
            if (m_TextBuyDiamond != null) RemoveControl(m_TextBuyDiamond);
            if (m_TextBuyGold != null) RemoveControl(m_TextBuyGold);
            if (m_ButtonBuyDiamond != null) RemoveControl(m_ButtonBuyDiamond);
            if (m_ButtonDrop != null) RemoveControl(m_ButtonDrop);
            if (m_ButtonSell != null) RemoveControl(m_ButtonSell);
            
            // Only the price and currency are reset. m_ConvertGoldPriceToDiamonds keeps its last
            // value.
            m_Price      = 0;
            m_IsDiamond  = false;

            m_ArtifactDetail = null;
            m_TextAndPriceGold = null;
            m_ButtonBuyGold = null;
            m_TextAndPriceDiamond = null;
            m_ButtonBuyDiamond = null;
            m_TextBuyDiamond = null;
            m_TextBuyGold = null;
            m_ButtonDrop = null;
            m_ButtonSell = null;
            m_ImageViewerGold = null;
            m_ImageViewerDiamond = null;
        }

        /// <summary>
        /// Returns the sell price of the item in the detail pane, always taken from dealer 2's
        /// table. Any other dealer pays three quarters of it, rounded down by integer division.
        /// Example: a base of 10 gives (10 * 3) / 4 = 7 at another dealer, while dealer 2 pays 10.
        /// Needs m_ArtifactDetail to be set.
        /// </summary>
        Int32 GetPriceSellOrZero()
        {
            Int32 price = TStorageSingleton.GetSingleton().DealerDataDico[2].GetPriceSell(m_ArtifactDetail.ArtifactInstance, m_AvatarContainer);
            if (m_DealerId != 2)
            {
                // Integer arithmetic: a base of 1 becomes 3 / 4 = 0, which makes OnBagSelected
                // skip the sell controls.
                price = (price * 3) / 4;
            }
            return price;
        }
        
        /// <summary>
        /// Called by the equipment viewer on any change. It drops the detail pane so no stale
        /// selection stays shown.
        /// </summary>
        public void OnEquipmentChanged()
        {
            ClearDetail();
        }

        /// <summary>
        /// Shows the detail of a bag or equipment item with its sell value. A null instance only
        /// clears the pane. Sell controls are built only when the dealer has a price list and the
        /// sell price is above 0. A negative slotId gets the Sell image and a highlightable,
        /// enabled button that calls OnSell. Any other slotId shows the Value image with the button
        /// disabled, so the price is visible but the item cannot be sold from there.
        /// </summary>
        public void OnBagSelected(Int32 slotId, TArtifactInstance artifactInstance)
        {
            ClearDetail();

            if (artifactInstance != null)
            {
                // RectDetail
                m_ArtifactDetail = new TArtifactDetail(InGameGUI.THelperRect.SubRect(MyRect, 0.29f, 0.60f, 0.53f, 0.40f),
                                                       artifactInstance);
                AddControl(m_ArtifactDetail);

                //RectPrice
                Rect rectLabels = InGameGUI.THelperRect.SubRect(MyRect, 0.82f, 0.60f, 0.18f, 0.40f);
                // A dealer without a price list shows the detail but no price at all.
                if (TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].PriceList(m_AvatarContainer) != null)
                {
                    Int32  price = GetPriceSellOrZero();
                    if (price > 0)
                    {
                        m_ButtonBuyGold = new TButton(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.5f, 1.0f, 0.5f),
                                                      TImageConst.Transparent,
                                                      delegate()
                                                      {
                                                          OnSell();
                                                      }
                                                     );
                        AddControl(m_ButtonBuyGold);
                        // Only the image and label text depend on slotId. The button is always
                        // created and its enabled state is set at the end.
                        if (slotId < 0)
                        {
                            m_ImageViewerGold = new TImageViewer(m_ButtonBuyGold.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopSell);
                            m_ImageViewerGold.IsHighlightable = slotId < 0;
                            AddControl(m_ImageViewerGold);
                            m_TextBuyGold = new TLabel(InGameGUI.THelperRect.SubRect(rectLabels, 0f, 0.75f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Sell"));
                        }
                        else
                        {
                            m_ImageViewerGold = new TImageViewer(m_ButtonBuyGold.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopValue);
                            m_ImageViewerGold.IsHighlightable = slotId < 0;
                            AddControl(m_ImageViewerGold);
                            m_TextBuyGold = new TLabel(InGameGUI.THelperRect.SubRect(rectLabels, 0f, 0.75f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Value"));
                        }
                        AddControl(m_TextBuyGold);
                        m_TextAndPriceGold = new TTextAndPrice(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.55f, 0.95f, 0.2f),
                                                               null,
                                                               price,
                                                               false,
                                                               false);
                        AddControl(m_TextAndPriceGold);

                        // This enabled state alone decides whether OnSell can be reached from this
                        // selection.
                        m_ButtonBuyGold.IsEnabled = slotId < 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows the detail and buy buttons for an item from a category tab or the special offers,
        /// then stores its price and currency for OnBuy. Diamond-priced items get one button in the
        /// lower half that calls OnBuy(false), since no conversion is needed. Gold-priced items get
        /// two buttons: the upper half pays the converted diamond price through OnBuy(true), and
        /// the lower half pays gold through OnBuy(false).
        /// </summary>
        void OnBuyableSelected(TArtifactAndPrice artifactAndPrice)
        {
            ClearDetail();
            if (artifactAndPrice != null)
            {
                // RectDetail
                m_ArtifactDetail = new TArtifactDetail(InGameGUI.THelperRect.SubRect(MyRect, 0.29f, 0.60f, 0.53f, 0.40f),
                                                       artifactAndPrice.ArtifactInstance);
                AddControl(m_ArtifactDetail);

                //RectPrice
                Rect rectLabels = InGameGUI.THelperRect.SubRect(MyRect, 0.82f, 0.60f, 0.18f, 0.40f);
                if (artifactAndPrice.IsDiamond == true)
                {
                    m_ButtonBuyDiamond = new TButton(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.5f, 1.0f, 0.5f),
                                                     TImageConst.Transparent,
                                                     delegate()
                                                     {
                                                         OnBuy( false );
                                                     }
                                                    );
                    AddControl(m_ButtonBuyDiamond);
                    m_ImageViewerDiamond = new TImageViewer(m_ButtonBuyDiamond.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopBuyWithDiamond);
                    m_ImageViewerDiamond.IsHighlightable = true;
                    AddControl(m_ImageViewerDiamond);
                    // The fourth TTextAndPrice argument is true for diamond amounts and false for
                    // gold amounts throughout this tab.
                    m_TextAndPriceDiamond = new TTextAndPrice(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.55f, 0.95f, 0.2f),
                                                              null,
                                                              artifactAndPrice.Price,
                                                              true,
                                                              false);
                    AddControl(m_TextAndPriceDiamond);
                    m_TextBuyDiamond = new TLabel(InGameGUI.THelperRect.SubRect(rectLabels, 0f, 0.75f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy"));
                    AddControl(m_TextBuyDiamond);
                }
                else
                {
                    m_ButtonBuyDiamond = new TButton(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.0f , 1.0f, 0.5f),
                                                    TImageConst.Transparent,
                                                    delegate()
                                                    {
                                                        OnBuy( true );
                                                    }
                                                    );
                    AddControl(m_ButtonBuyDiamond);
                    m_ImageViewerDiamond = new TImageViewer(m_ButtonBuyDiamond.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopBuyWithDiamond);
                    m_ImageViewerDiamond.IsHighlightable = true;
                    AddControl(m_ImageViewerDiamond);
                    // Shows the converted price, matching what OnBuy charges for this button.
                    // Example: a 1000 gold item shows 1000 / 40 = 25 diamonds here.
                    m_TextAndPriceDiamond = new TTextAndPrice(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.05f, 0.95f, 0.2f),
                                                              null,
                                                              ConvertGoldPriceToDiamondPrice( artifactAndPrice.Price ),
                                                              true, 
                                                              false);
                    AddControl(m_TextAndPriceDiamond);
                    m_TextBuyDiamond = new TLabel(InGameGUI.THelperRect.SubRect(rectLabels, 0f, 0.25f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy"));
                    AddControl(m_TextBuyDiamond);

                    // The lower half pays the plain gold price. m_IsDiamond stays false, so OnBuy
                    // takes the gold branch.
                    m_ButtonBuyGold = new TButton(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.5f, 1.0f, 0.5f),
                                                    TImageConst.Transparent,
                                                    delegate()
                                                    {
                                                        OnBuy( false );
                                                    }
                                                    );
                    AddControl(m_ButtonBuyGold);
                    m_ImageViewerGold = new TImageViewer(m_ButtonBuyGold.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopBuyWithGold);
                    m_ImageViewerGold.IsHighlightable = true;
                    AddControl(m_ImageViewerGold);
                    m_TextAndPriceGold = new TTextAndPrice(InGameGUI.THelperRect.SubRect(rectLabels, 0.0f, 0.55f, 0.95f, 0.2f),
                                                              null,
                                                              artifactAndPrice.Price,
                                                              false,
                                                              false);
                    AddControl(m_TextAndPriceGold);
                    m_TextBuyGold = new TLabel(InGameGUI.THelperRect.SubRect(rectLabels, 0f, 0.75f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy"));
                    AddControl(m_TextBuyGold);
                }

                // Stored after the buttons are built. The delegates read these fields only when
                // clicked, so they see these values until the next ClearDetail.
                m_Price      = artifactAndPrice.Price;
                m_IsDiamond  = artifactAndPrice.IsDiamond;
            }
        }

        /// <summary>
        /// Shows a potion's detail with a single diamond buy button priced from the artifact's
        /// PriceInGame, and records that price as a diamond amount. The button calls OnBuyPotion,
        /// so the bag-space check and confirmation of OnBuy are not part of this path.
        /// </summary>
        void OnPotionSelected(TArtifactInstance artifactInstance)
        {
            ClearDetail();
            if (artifactInstance != null )
            {
                Rect RectLabels = InGameGUI.THelperRect.SubRect(MyRect, 0.82f, 0.60f, 0.18f, 0.40f);
                m_ArtifactDetail = new TArtifactDetail(InGameGUI.THelperRect.SubRect(MyRect, 0.29f, 0.60f, 0.53f, 0.40f),
                                                       artifactInstance);
                AddControl(m_ArtifactDetail);
                TArtifact RessourceAsPotion = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);

                m_ButtonBuyDiamond = new TButton(InGameGUI.THelperRect.SubRect(RectLabels, 0.0f, 0.5f, 1.0f, 0.5f),
                                                 TImageConst.Transparent,
                                                 delegate()
                                                 {
                                                     OnBuyPotion();
                                                 }
                                                );
                AddControl(m_ButtonBuyDiamond);
                m_ImageViewerDiamond = new TImageViewer(m_ButtonBuyDiamond.MyRect, TConst.GetSingleton().Image.OutGameGUI.ShopBuyWithDiamond);
                m_ImageViewerDiamond.IsHighlightable = true;
                AddControl(m_ImageViewerDiamond);
                m_TextAndPriceDiamond = new TTextAndPrice(InGameGUI.THelperRect.SubRect(RectLabels, 0.0f, 0.55f, 0.95f, 0.2f),
                                                          null,
                                                          RessourceAsPotion.PriceInGame,
                                                          true,
                                                          false);
                AddControl(m_TextAndPriceDiamond);
                m_TextBuyDiamond = new TLabel(InGameGUI.THelperRect.SubRect(RectLabels, 0f, 0.75f, 1f, 0.2f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Buy"));
                AddControl(m_TextBuyDiamond);

                m_Price      = RessourceAsPotion.PriceInGame;
                m_IsDiamond  = true;
            }
        }

        /// <summary>
        /// Opens the potion purchase dialog when the stored diamond price is within the user's
        /// diamonds, with equality counting as enough. Otherwise it opens the diamond purchase
        /// dialog.
        /// </summary>
        void OnBuyPotion()
        {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactDetail.ArtifactInstance.IdArtifact);
            if ( m_Price <= TStorageSingleton.GetSingleton().UserData.Diamond )
            {
                new TBuyPotionDialog(TScene.CurrentScene, m_AvatarContainer, artifact);
            }
            else
            {
                new TBuyDiamondDialog(TScene.CurrentScene, null, false);
            }
        }

        /// <summary>
        /// Handles the reply to the diamond spend that OnConfirmBuy sends. It reloads the user's
        /// diamond count and turns the scene GUI back on, which OnConfirmBuy turned off after
        /// sending. Other message types are ignored.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageSpendUserDiamond)
            {
                TStorageSingleton.GetSingleton().UserData.ReLoadDiamond();
                TScene.CurrentScene.IsGUIDisabled = false;
            }
        }

        /// <summary>
        /// Checks bag space, then works out the currency and price and checks the balance. If the
        /// balance covers the price, it asks for confirmation with OnConfirmBuy as callback.
        /// Otherwise it opens the dialog to buy more of that currency: diamonds or gold.
        /// </summary>
        void OnBuy(Boolean convertGoldPriceToDiamonds)
        {
            m_ConvertGoldPriceToDiamonds = convertGoldPriceToDiamonds;
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactDetail.ArtifactInstance.IdArtifact);

            // Vérification de la place dans le sac
            if ( m_AvatarContainer.Equipment.AvailableSizeOfBag(TLoaderSingleton.GetSingleton().RessourceLoader) <= 0 )
            {
                // A free bag size of 0 or less stops the purchase before any funds are checked.
                new TMessageDialog( TScene.CurrentScene, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "There is no more space left in bag to buy artifacts"), true );
                return;
            }

            // Works on copies, so m_Price keeps the gold price for OnConfirmBuy, which repeats the
            // same conversion. Example: 130 gold gives 130 / 40 = 3, plus 1 for the remainder = 4,
            // raised to the minimum of 5.
            Boolean isDiamond = m_IsDiamond;
            Int32 price = m_Price;

            if (m_ConvertGoldPriceToDiamonds == true)
            {
                isDiamond = true;
                price = ConvertGoldPriceToDiamondPrice( price );
            }

            if (isDiamond == true )
            {
                if ( price <= TStorageSingleton.GetSingleton().UserData.Diamond )
                {
                    // The question shows the item's quality and localized name. The price is
                    // passed with the diamond flag set, unlike the gold branch below.
                    new TYesNoDialog(TScene.CurrentScene, 
                                     TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Are you sure you want to buy one {0} {1}?",
                                     THelperArtifact.QualityAsString(m_ArtifactDetail.ArtifactInstance.Quality(artifact)), 
                                     TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey) ), 
                                     true, price, true, "OK", "Cancel", OnConfirmBuy);
                }
                else
                {
                    new TBuyDiamondDialog(TScene.CurrentScene, null, false);
                }
            }
            else
            {
                // Gold affordability is measured by the gold held in the avatar's equipment, not
                // by a user-level balance.
                if ( price <= m_AvatarContainer.Equipment.GoldQuantity() )
                {
                    new TYesNoDialog(TScene.CurrentScene, 
                                     TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Are you sure you want to buy one {0} {1}?",
                                     THelperArtifact.QualityAsString(m_ArtifactDetail.ArtifactInstance.Quality(artifact)),
                                     TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey)),
                                     true, price, false, "OK", "Cancel", OnConfirmBuy);
                }
                else
                {
                    new TBuyGoldDialog(TScene.CurrentScene, m_AvatarContainer, false);
                }
            }
        }
        
        /// <summary>
        /// Runs when the yes/no dialog closes, and a no does nothing. It rebuilds the same currency
        /// and price as OnBuy and checks the balance again. If funds fell while the dialog was
        /// open, nothing is bought and no message appears.
        /// </summary>
        void OnConfirmBuy(Boolean isYes)//Appelé après le Yes/No popup
        {
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactDetail.ArtifactInstance.IdArtifact);
            if ( isYes )
            {
                Boolean  isDiamond = m_IsDiamond;
                Int32    price = m_Price;

                if (m_ConvertGoldPriceToDiamonds == true)
                {
                    isDiamond = true;
                    price = ConvertGoldPriceToDiamondPrice( price );
                }

                if (isDiamond == true)
                {
                    if (price <= TStorageSingleton.GetSingleton().UserData.Diamond)
                    {
                        // Diamond purchases send the spend to storage with the avatar, campaign,
                        // user and the artifact id as a dealer-item product. The item is added to
                        // the local equipment right away, without waiting for the reply.
                        TMessageSpendUserDiamond message = new TMessageSpendUserDiamond();
                        message.AvatarId = m_AvatarContainer.IdOrZero;
                        message.Diamond  = price;
                        message.IdCampaign  = TStorageSingleton.GetSingleton().IdCampaign;
                        message.UserId   = TStorageSingleton.GetSingleton().UserAuth.UserId;
                        message.TargetProductType = TTargetProductTypeConst.DEALER_ITEM;
                        message.TargetProductIndex = artifact.Id;

                        TStorageSingleton.GetSingleton().SendDataAsync(this, message);
                        
                        // A new equipment object is built from the current one with one unit of
                        // the shown instance added. It is then set on the container rather than
                        // changing the old object.
                        TEquipment equipmentFinal = TODX.GetSingleton().Clone(m_AvatarContainer.Equipment);
                        equipmentFinal             = equipmentFinal.CloneAndAddArtifact(m_ArtifactDetail.ArtifactInstance, artifact, 1);
                        m_AvatarContainer.SetEquipment(equipmentFinal);

                        // The GUI stays disabled until OnMessageReceived handles the spend reply.
                        TScene.CurrentScene.IsGUIDisabled = true;
                    }
                }
                else
                {
                    if ( price <= m_AvatarContainer.Equipment.GoldQuantity() )
                    {
                        // Gold purchases are handled locally. The clone of the shown instance is
                        // added once and the price in gold is removed from the same new equipment,
                        // then the transaction is logged.
                        TArtifactInstance artifactInstance = TODX.GetSingleton().Clone(m_ArtifactDetail.ArtifactInstance);
                        TEquipment equipmentFinal   = m_AvatarContainer.Equipment.CloneAndAddArtifact(artifactInstance, artifact, 1);
                        equipmentFinal               = equipmentFinal.CloneAndRemoveArtifact(new TArtifactInstance(TArtifactConst.GOLD), price);
                        m_AvatarContainer.SetEquipment(equipmentFinal);
                        
                        TMessageLogAvatarTransactionAsync messageLogAvatarTransactionAsync = new TMessageLogAvatarTransactionAsync();
                        messageLogAvatarTransactionAsync.IdArtifactOrZero   = m_ArtifactDetail.ArtifactInstance.IdArtifact;
                        messageLogAvatarTransactionAsync.IdUnitTypeVerOrZero= 0;
                        messageLogAvatarTransactionAsync.IdAvatar           = m_AvatarContainer.IdOrZero;
                        // The location logged is the DealerId of this dealer's data entry. The
                        // price is positive for a purchase and negative for a sale in
                        // OnConfirmSell.
                        messageLogAvatarTransactionAsync.Location           = TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].DealerId;
                        messageLogAvatarTransactionAsync.Price              = price; 
                        // Level stays -1 for any quality not listed below. Common to Legendary map to
                        // 0 to 4 for the transaction log.
                        messageLogAvatarTransactionAsync.Level              = -1;
                        EArtifactInstanceQuality quality = m_ArtifactDetail.ArtifactInstance.Quality(artifact);     
                        switch (quality)
                        {
                            case EArtifactInstanceQuality.Common:
                                messageLogAvatarTransactionAsync.Level = 0;
                                break;
                            case EArtifactInstanceQuality.Uncommon:
                                messageLogAvatarTransactionAsync.Level = 1;
                                break;
                            case EArtifactInstanceQuality.Rare:
                                messageLogAvatarTransactionAsync.Level = 2;
                                break;
                            case EArtifactInstanceQuality.Epic:
                                messageLogAvatarTransactionAsync.Level = 3;
                                break;
                            case EArtifactInstanceQuality.Legendary:
                                messageLogAvatarTransactionAsync.Level = 4;
                                break;
                        }
                        TStorageSingleton.GetSingleton().SendDataAsync(this, messageLogAvatarTransactionAsync);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the shown item from the equipment and spawns it in the world at the avatar
        /// unit's 2D position. Items unique to the player or flagged as not droppable are left
        /// untouched.
        /// </summary>
        void OnDrop()
        {
            TArtifactInstance   artifactInstance    = m_ArtifactDetail.ArtifactInstance;
            TArtifact           artifact            = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(artifactInstance.IdArtifact);

            if (!artifact.IsUniqueForPlayer && !artifact.CantBeDropped)
            {
                TEquipment          original                = m_AvatarContainer.Equipment;
                TEquipment          final                   = original.CloneAndRemoveArtifact(artifactInstance);
                m_AvatarContainer.SetEquipment(final);
                THelperArtifact.SpawnArtifactFromClient(m_AvatarContainer.Unit().UnitClientData, m_AvatarContainer.Unit().World, m_AvatarContainer.Unit().Position2D, artifactInstance, true);
            }
        }

        /// <summary>
        /// Builds the sell question and opens a yes/no dialog showing the gold price, with
        /// OnConfirmSell as callback. Items that can give a rare bonus show quality and name, plus
        /// a tier when Echelon is above 0. The tier is printed as Echelon + 1 of 3, so Echelon 1
        /// shows tier 2/3. Other items show only their name.
        /// </summary>
        void OnSell()
        {
            Int32 price = GetPriceSellOrZero();
            TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactDetail.ArtifactInstance.IdArtifact);
            String msg;
            if (artifact.CanProvideRareBonus())
            {
                if (m_ArtifactDetail.ArtifactInstance.Echelon > 0)
                {
                    msg = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0} {1}, tier {2}/3?",
                    THelperArtifact.QualityAsString(m_ArtifactDetail.ArtifactInstance.Quality(artifact)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey), m_ArtifactDetail.ArtifactInstance.Echelon + 1);
                }
                else
                {
                    msg = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0} {1}?",
                    THelperArtifact.QualityAsString(m_ArtifactDetail.ArtifactInstance.Quality(artifact)), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey));
                }
            }
            else
            {
                msg = TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Are you sure you want to sell your {0}?",
                TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(artifact.IdI18NKey));
            }
            new TYesNoDialog(TScene.CurrentScene,  msg, true, price, false, "OK", "Cancel", OnConfirmSell);
        }

        /// <summary>
        /// On yes, counts the sale for achievements and recomputes the sell price. It removes the
        /// item and adds that much gold in one new equipment object, then logs the sale with a
        /// negative price. ClearDetail runs last because every earlier step reads m_ArtifactDetail.
        /// </summary>
        void OnConfirmSell(Boolean isYes)
        {
            if (isYes)
            {
                // Compte le sell pour le succes
                ((TAchievementEngine)TStorageSingleton.GetSingleton().AchievementEngine).OnAvatarSellArtifact(TStorageSingleton.GetSingleton().AchievementUserData);
                // trouver le bon prix
                TArtifact           artifact        = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(m_ArtifactDetail.ArtifactInstance.IdArtifact);
                Int32               price           = GetPriceSellOrZero();
                // The price is computed again here rather than reused from OnSell. It is taken
                // from the same dealer table with the same reduction.
                TEquipment          finalEquipment  = m_AvatarContainer.Equipment.CloneAndRemoveArtifact(m_ArtifactDetail.ArtifactInstance);
                finalEquipment                      = finalEquipment.CloneAndAddArtifact(new TArtifactInstance(TArtifactConst.GOLD), 
                                                      TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.GOLD) ,price);
                m_AvatarContainer.SetEquipment(finalEquipment);
                
                TMessageLogAvatarTransactionAsync messageLogAvatarTransactionAsync = new TMessageLogAvatarTransactionAsync();
                messageLogAvatarTransactionAsync.IdArtifactOrZero   = m_ArtifactDetail.ArtifactInstance.IdArtifact;
                messageLogAvatarTransactionAsync.IdUnitTypeVerOrZero= 0;
                messageLogAvatarTransactionAsync.IdAvatar           = m_AvatarContainer.IdOrZero;
                messageLogAvatarTransactionAsync.Location           = TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].DealerId;
                messageLogAvatarTransactionAsync.Price              = -price;  
                // Same quality-to-level mapping as the purchase log. Any other quality is logged
                // as -1.
                messageLogAvatarTransactionAsync.Level              = -1;       
                EArtifactInstanceQuality quality = m_ArtifactDetail.ArtifactInstance.Quality(artifact);     
                switch (quality)
                {
                    case EArtifactInstanceQuality.Common:
                        messageLogAvatarTransactionAsync.Level = 0;
                        break;
                    case EArtifactInstanceQuality.Uncommon:
                        messageLogAvatarTransactionAsync.Level = 1;
                        break;
                    case EArtifactInstanceQuality.Rare:
                        messageLogAvatarTransactionAsync.Level = 2;
                        break;
                    case EArtifactInstanceQuality.Epic:
                        messageLogAvatarTransactionAsync.Level = 3;
                        break;
                    case EArtifactInstanceQuality.Legendary:
                        messageLogAvatarTransactionAsync.Level = 4;
                        break;
                }
                TStorageSingleton.GetSingleton().SendDataAsync(this, messageLogAvatarTransactionAsync);
            
                ClearDetail();
            }
        }

        /// <summary>
        /// Adds the offers tab and fills a 3 by 3 grid from the dealer's special-offer list. Each
        /// entry pairs an artifact instance with a gold price. Every cell has a minimum avatar
        /// level; below it, the cell shows a locked image and a "Level {0} needed" label instead of
        /// a buyable slot. When the avatar container is not a unit, the reset price and Resupply
        /// button are added to this tab's parent in resetRect.
        /// </summary>
        void AddTabSpecialOffers(TTabViewerImage tabViewer, Rect resetRect)
        {
            TTab tab = new TTab(tabViewer.TabRect);
            tab.AddControl(new TBox(tab.MyRect));
            tab.AddControl(new TLabel(InGameGUI.THelperRect.SubRect(tab.MyRect, 0.01f, 0.00f, 0.95f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Special Offers"), "LeftAlignedText"));
            tabViewer.AddTab(TConst.GetSingleton().Image.OutGameGUI.ShopCurrentOffers, tab, true);

            Rect positionAllSlots = InGameGUI.THelperRect.SubRect(tabViewer.TabRect, 0.00f, 0.10f, 1.0f, 0.90f); 
        
            Int32 index = 0;
            // Minimum level per cell, indexed [index / 3][index % 3]. [0] needs 4, 14, 22; [1]
            // needs 0, 7, 18; [2] needs 0, 0, 10. Example: the fifth offer, index 4, reads [1][1]
            // and needs level 7. Index 6 reads [2][0] and is always open.
            TDictionary<Int32, TDictionary<Int32, Int32>> levelsNeeded = new TDictionary<Int32, TDictionary<Int32, Int32>>();
            
            levelsNeeded[0] = new TDictionary<Int32, Int32>();
            levelsNeeded[1] = new TDictionary<Int32, Int32>();
            levelsNeeded[2] = new TDictionary<Int32, Int32>();
            levelsNeeded[2][0] = 0;
            levelsNeeded[1][0] = 0;
            levelsNeeded[2][1] = 0;
            levelsNeeded[0][0] = 4;
            levelsNeeded[1][1] = 7;
            levelsNeeded[2][2] = 10;
            levelsNeeded[0][1] = 14;
            levelsNeeded[1][2] = 18;
            levelsNeeded[0][2] = 22;


            // First is the offered instance and Second its gold price. The loop index picks both
            // the grid cell and the level threshold.
            foreach (TPair<TArtifactInstance, Int32> keyValue in TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].GetSpecialOfferList(3,3,3, m_AvatarContainer) )
            {
                Int32 lineOffer = index % NB_COLUMN_SPECIAL_OFFER;
                Int32 columnOffer = index / NB_COLUMN_SPECIAL_OFFER;
                Rect slotPosition = InGameGUI.THelperRect.GridRect(positionAllSlots, NB_COLUMN_SPECIAL_OFFER, 9 / NB_COLUMN_SPECIAL_OFFER, 0.01f, lineOffer, columnOffer );
                Rect imageRect;
                // The comparison is inclusive, so an avatar at exactly the listed level can buy
                // that cell.
                if(m_AvatarContainer.Level >= levelsNeeded[columnOffer][lineOffer])
                {
                    Int32 gold =  keyValue.Second;
                    // Offers are always gold-priced, so selecting one shows both the gold and the
                    // converted diamond buttons. The slot shows both prices as well.
                    TArtifactAndPrice artifactAndPrice = new TArtifactAndPrice(keyValue.First, gold, false );
                    tab.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPosition, out imageRect), keyValue.First, delegate() { OnBuyableSelected(artifactAndPrice); }, TImageConst.Transparent, true));
                    tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(slotPosition, 0f, 0.1f, 1f, 0.5f), null, ConvertGoldPriceToDiamondPrice(gold), true, false));
                    tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(slotPosition, 0f, 0.5f, 1f, 0.5f), null, gold, false, false));
                }
                else
                {
                    tab.AddControl(new TImageViewer(InGameGUI.THelperRect.SubRectSquaredLeft(slotPosition, out imageRect), TConst.GetSingleton().Image.OutGameGUI.ShopCurrentOffers));
                    tab.AddControl(new TLabel(imageRect, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Level {0} needed", levelsNeeded[columnOffer][lineOffer])));
                }
            
                index++;
            }


            // Units get no reset controls, which leaves m_TextAndPriceReset null for OnGUI.
            if (!m_AvatarContainer.IsUnit())
            {
                tab.AddControl(new TBox(resetRect));
                // The price shown is the campaign's PriceResetDealer as a gold amount. It is the
                // same constant OnReset and OnConfirmReset use.
                m_TextAndPriceReset = new TTextAndPrice(InGameGUI.THelperRect.SubRect(resetRect, 0.00f, 0.0f, 0.50f, 1.0f), null, TConst.GetSingleton().GetConstCampaign( TStorageSingleton.GetSingleton().IdCampaign ).PriceResetDealer, false, false);
                AddControl(m_TextAndPriceReset);

                Rect rectReset = InGameGUI.THelperRect.CreateButtonRect(InGameGUI.THelperRect.SubRect(resetRect, 0.5f, 0.0f, 0.50f, 1.0f));
                m_ImageViewerReset = new TImageViewer(rectReset, TConst.GetSingleton().Image.OutGameGUI.ShopReset);
                m_ImageViewerReset.IsHighlightable = true;
                AddControl(m_ImageViewerReset);

                m_ButtonReset = new TButton(rectReset, TImageConst.Transparent, OnReset);
                AddControl(m_ButtonReset);
                
                m_LabelReset = new TLabel(rectReset, TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Resupply"));
                AddControl(m_LabelReset);
            }
        }

        /// <summary>
        /// Asks to confirm a reset of the special offers, showing the campaign reset price as gold,
        /// with OnConfirmReset as callback.
        /// </summary>
        void OnReset()
        {
            new TYesNoDialog(TScene.CurrentScene,  TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true,"Are you sure you want to reset these special offers?"), true, TConst.GetSingleton().GetConstCampaign( TStorageSingleton.GetSingleton().IdCampaign ).PriceResetDealer, false, "OK", "Cancel", OnConfirmReset);
        }

        /// <summary>
        /// On yes, if the equipment gold covers the campaign reset price, it resets the dealer's
        /// offers and removes that gold. It logs the reset under SPECIAL_OFFER_RESET with location
        /// 0 and level 0, then redraws the whole tab so the new offers appear. Otherwise it passes
        /// the gold purchase dialog to TScene.Dispatch_IFN instead of opening it directly.
        /// </summary>
        void OnConfirmReset(Boolean isYes)
        {
            if (isYes)
            {
                if (TConst.GetSingleton().GetConstCampaign( TStorageSingleton.GetSingleton().IdCampaign ).PriceResetDealer <= m_AvatarContainer.Equipment.Gold )
                {
                    TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].ResetSpecialOffer(0, m_AvatarContainer);
                        
                    TEquipment equipment = m_AvatarContainer.Equipment.CloneAndRemoveArtifact(new TArtifactInstance(TArtifactConst.GOLD), TConst.GetSingleton().GetConstCampaign( TStorageSingleton.GetSingleton().IdCampaign ).PriceResetDealer);
                    m_AvatarContainer.SetEquipment(equipment);
                        
                    TMessageLogAvatarTransactionAsync messageLogAvatarTransactionAsync = new TMessageLogAvatarTransactionAsync();
                    messageLogAvatarTransactionAsync.IdArtifactOrZero   = TArtifactConst.SPECIAL_OFFER_RESET;
                    messageLogAvatarTransactionAsync.IdUnitTypeVerOrZero= 0;
                    messageLogAvatarTransactionAsync.IdAvatar           = m_AvatarContainer.IdOrZero;
                    messageLogAvatarTransactionAsync.Location           = 0;
                    messageLogAvatarTransactionAsync.Price              = TConst.GetSingleton().GetConstCampaign( TStorageSingleton.GetSingleton().IdCampaign ).PriceResetDealer; 
                    messageLogAvatarTransactionAsync.Level              = 0;       
                    TStorageSingleton.GetSingleton().SendDataAsync(this, messageLogAvatarTransactionAsync);   
                   
                    // ClearDetail nulls the detail fields and the stored price before Draw
                    // rebuilds everything. No price from the old offers stays selected.
                    ClearDetail();
                    Draw();

                }
                else
                {
                    TScene.Dispatch_IFN(true, delegate () { new TBuyGoldDialog(TScene.CurrentScene, m_AvatarContainer, false); });
                }
            }
        }

        /// <summary>
        /// Adds one category tab for the items in the dealer's price list whose Category equals
        /// categoryName. The same string is the localization key of the title. The first pass only
        /// counts matches, so an empty category adds no tab. The second pass builds a three-wide
        /// grid inside a scroll view.
        /// </summary>
        void AddTab(TTabViewerImage tabViewer, String categoryName, Int32 icon)
        {
            Int32 count = 0;
            foreach (TMsgStructArtifactPrice msgStructArtifactPrice in TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].PriceList( m_AvatarContainer ) )
            {
                TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(msgStructArtifactPrice.IdArtifact);
                if (artifact.Category == categoryName)
                {
                    count++;
                }
            }

            if (count > 0)
            {
                TTab tab = new TTab(tabViewer.TabRect);
                tab.AddControl(new TBox(tab.MyRect));
                tab.AddControl(new TLabel(InGameGUI.THelperRect.SubRect(tab.MyRect, 0.01f, 0.00f, 0.95f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, categoryName), "LeftAlignedText"));
                tabViewer.AddTab(icon, tab, true);

                Rect positionAllSlots = InGameGUI.THelperRect.SubRect(tabViewer.TabRect, 0.00f, 0.10f, 1.0f, 0.90f);
                TScrollView scrollView = new TScrollView(positionAllSlots);
                tab.AddControl(scrollView);
                
                Int32 index = 0;
                foreach (TMsgStructArtifactPrice msgStructArtifactPrice in TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].PriceList( m_AvatarContainer ) )
                {
                    TArtifact artifact = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact( msgStructArtifactPrice.IdArtifact );
                    if (artifact.Category == categoryName)
                    {
                        TArtifactInstance artifactInstance = new TArtifactInstance(msgStructArtifactPrice.IdArtifact);
                        Int32 echelon = 0;

                        // Non-unique items that can give a rare bonus are raised to the echelon
                        // for the avatar's level. The dealer's RandomNumber plus the artifact id
                        // is passed to IncreaseWithEchelon. The price is scaled with the same
                        // echelon, and all other items keep echelon 0.
                        if (!artifact.IsUniqueForPlayer && artifact.CanProvideRareBonus())
                        {
                            echelon = THelperArtifact.LevelToEchelon(m_AvatarContainer.Level);
                            artifactInstance.IncreaseWithEchelon(artifact, echelon, TStorageSingleton.GetSingleton().DealerDataDico[m_DealerId].RandomNumber + artifact.Id, true);
                        }
        
                        // The grid uses 95% of the scroll area's width. The arguments are index %
                        // 3 and index / 3, so index 4 gives (1, 1) and index 3 gives (0, 1).
                        Rect slotPosition = InGameGUI.THelperRect.GridRect(InGameGUI.THelperRect.SubRect(positionAllSlots, 0.0f, 0.0f, 0.95f, 1.0f), 3, 3, 0.01f, index % 3, index / 3);
                        Rect imageRect;
                        Int32 price = THelperArtifact.MultiplyPriceWithEchelon(msgStructArtifactPrice.PriceCommon, echelon);
                        // The pair captured here is what the slot's delegate hands to
                        // OnBuyableSelected. Each slot therefore keeps its own instance and price.
                        TArtifactAndPrice artifactAndPrice = new TArtifactAndPrice(artifactInstance, price, msgStructArtifactPrice.IsDiamond);

                        scrollView.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPosition, out imageRect), artifactInstance, delegate() { OnBuyableSelected(artifactAndPrice); }, TImageConst.Transparent, true));

                        // Gold items show both the converted diamond price and the gold price,
                        // matching the two buy buttons of OnBuyableSelected. Diamond items show
                        // one price.
                        if (msgStructArtifactPrice.IsDiamond == false)
                        {
                            scrollView.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(slotPosition, 0f, 0.1f, 1f, 0.5f), null, ConvertGoldPriceToDiamondPrice(price), true , false));
                            scrollView.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(slotPosition, 0f, 0.5f, 1f, 0.5f), null, price, false, false));
                        }
                        else
                        {
                            scrollView.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(slotPosition, 0f, 0.1f, 1f, 0.5f), null, price, true, false));
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Converts gold to diamonds at 40 gold per diamond, rounded up and never below 5.
        /// Examples: 1000 gives 25; 1001 gives 25 plus 1 = 26; 100 gives 2 plus 1 = 3, raised to 5;
        /// 0 gives 5.
        /// </summary>
        Int32 ConvertGoldPriceToDiamondPrice(Int32 goldPrice)
        {
            Int32 result = goldPrice / 40;
            if (goldPrice % 40 != 0) result += 1;
            if (result < 5) result = 5;
            return result;
        }

        /// <summary>
        /// Each category string must equal the Category of the dealer's artifacts exactly, or
        /// AddTab counts no match and adds no tab.
        /// </summary>
        void AddTabWeapons(TTabViewerImage tabViewer)
        {
            AddTab(tabViewer, "CategoryWeapon", TConst.GetSingleton().Image.OutGameGUI.ShopWeapons);
        }

        void AddTabGems(TTabViewerImage tabViewer)
        {
            AddTab(tabViewer, "CategoryGem", TConst.GetSingleton().Image.OutGameGUI.ShopGems);
        }

        void AddTabArmors(TTabViewerImage tabViewer)
        {
            AddTab(tabViewer, "CategoryArmor", TConst.GetSingleton().Image.OutGameGUI.ShopArmors);
        }

        void AddTabHelmets(TTabViewerImage tabViewer)
        {
            AddTab(tabViewer, "CategoryHelmet", TConst.GetSingleton().Image.OutGameGUI.ShopHelmets);
        }

        /// <summary>
        /// Always adds a potion tab with four fixed flasks: life, mana, damage and armor. They sit
        /// in a 2-column grid with 6 / 2 = 3 line slots. Indexes 0 to 3 give positions (0, 0), (1,
        /// 0), (0, 1) and (1, 1). Each price comes from the artifact's PriceInGame and is shown as
        /// diamonds, matching OnPotionSelected.
        /// </summary>
        void AddTabPotions(TTabViewerImage tabViewer)
        {
            TTab tab = new TTab(tabViewer.TabRect);
            tab.AddControl(new TBox(tab.MyRect));
            tab.AddControl(new TLabel(InGameGUI.THelperRect.SubRect(tab.MyRect, 0.01f, 0.00f, 0.95f, 0.1f), TLoaderSingleton.GetSingleton().RessourceLoader.GetI18NValue(true, "Potions"), "LeftAlignedText"));
            tabViewer.AddTab(TConst.GetSingleton().Image.OutGameGUI.ShopPotions, tab, true);
            Rect positionAllSlots = InGameGUI.THelperRect.SubRect(tabViewer.TabRect, 0.00f, 0.10f, 1.0f, 0.90f);
            Int32 index = 0;
            TArtifact artifactPetit;
            Rect     slotPositionArtifactPetit, imageRectArtifactPetit;
            Int32    priceArtifactPetit;
            
            artifactPetit = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.LIFE_FLASK);
            TArtifactInstance artifactInstanceArtifactPetit = new TArtifactInstance(artifactPetit.Id);
            slotPositionArtifactPetit = InGameGUI.THelperRect.GridRect(positionAllSlots, NB_COLUMN, 6 / NB_COLUMN, 0.01f, index % NB_COLUMN, index / NB_COLUMN);
            priceArtifactPetit = artifactPetit.PriceInGame;
            tab.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPositionArtifactPetit, out imageRectArtifactPetit), artifactInstanceArtifactPetit, delegate() { OnPotionSelected(artifactInstanceArtifactPetit); }, TImageConst.Transparent, true));
            // The price label is placed inside the slot's image rect. The other tabs place it
            // inside the slot rect.
            tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(imageRectArtifactPetit, 0f, 0.1f, 1f, 0.5f), null, priceArtifactPetit, true, false));
           
            index++;

            TArtifact artifactManaFlask;
            Rect slotPositionArtifactManaFlask, imageRectArtifactManaFlask;
            Int32 priceArtifactManaFlask;

            // Same steps as the life flask, with the index advanced to the next grid position.
            artifactManaFlask = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.MANA_FLASK);
            TArtifactInstance artifactInstanceArtifactManaFlask = new TArtifactInstance(artifactManaFlask.Id);
            slotPositionArtifactManaFlask = InGameGUI.THelperRect.GridRect(positionAllSlots, NB_COLUMN, 6 / NB_COLUMN, 0.01f, index % NB_COLUMN, index / NB_COLUMN);
            priceArtifactManaFlask = artifactManaFlask.PriceInGame;
            tab.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPositionArtifactManaFlask, out imageRectArtifactManaFlask), artifactInstanceArtifactManaFlask, delegate() { OnPotionSelected(artifactInstanceArtifactManaFlask); }, TImageConst.Transparent, true));
            tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(imageRectArtifactManaFlask, 0f, 0.1f, 1f, 0.5f), null, priceArtifactManaFlask, true, false));
            index++;
            
            TArtifact artifactDamageFlask;
            Rect slotPositionArtifactDamageFlask, imageRectArtifactDamageFlask;
            Int32 priceArtifactDamageFlask;

            artifactDamageFlask = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.DAMAGE_FLASK);
            TArtifactInstance artifactInstanceArtifactDamageFlask = new TArtifactInstance(artifactDamageFlask.Id);
            slotPositionArtifactDamageFlask = InGameGUI.THelperRect.GridRect(positionAllSlots, NB_COLUMN, 6 / NB_COLUMN, 0.01f, index % NB_COLUMN, index / NB_COLUMN);
            priceArtifactDamageFlask = artifactDamageFlask.PriceInGame;
            tab.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPositionArtifactDamageFlask, out imageRectArtifactDamageFlask), artifactInstanceArtifactDamageFlask, delegate() { OnPotionSelected(artifactInstanceArtifactDamageFlask); }, TImageConst.Transparent, true));
            tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(imageRectArtifactDamageFlask, 0f, 0.1f, 1f, 0.5f), null, priceArtifactDamageFlask, true, false));
            index++;
            
            TArtifact artifactArmorFlask;
            Rect slotPositionArtifactArmorFlask, imageRectArtifactArmorFlask;
            Int32 priceArtifactArmorFlask;

            artifactArmorFlask = TLoaderSingleton.GetSingleton().RessourceLoader.GetArtifact(TArtifactConst.ARMOR_FLASK);
            TArtifactInstance artifactInstanceArtifactArmorFlask = new TArtifactInstance(artifactArmorFlask.Id);
            slotPositionArtifactArmorFlask = InGameGUI.THelperRect.GridRect(positionAllSlots, NB_COLUMN, 6 / NB_COLUMN, 0.01f, index % NB_COLUMN, index / NB_COLUMN);
            priceArtifactArmorFlask = artifactArmorFlask.PriceInGame;
            tab.AddControl(new TArtifactSlot(InGameGUI.THelperRect.SubRectSquaredLeft(slotPositionArtifactArmorFlask, out imageRectArtifactArmorFlask), artifactInstanceArtifactArmorFlask, delegate() { OnPotionSelected(artifactInstanceArtifactArmorFlask); }, TImageConst.Transparent, true));
            tab.AddControl(new TTextAndPrice(InGameGUI.THelperRect.SubRect(imageRectArtifactArmorFlask, 0f, 0.1f, 1f, 0.5f), null, priceArtifactArmorFlask, true, false));
            index++;
        }
    }
}
