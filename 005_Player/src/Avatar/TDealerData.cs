/*
 * Holds one dealer's price list and special-offer seed. It loads them asynchronously from storage,
 * then filters, sorts and prices them for a given avatar. Init sends a price-list request with
 * itself as the receiver. OnMessageReceived fills the price list, random list and seed, requests
 * each listed artifact and then calls the loaded callback, so PriceList returns an empty list
 * until that reply arrives. PriceList sorts the stored list in place with Compare and keeps only
 * artifacts valid for the current campaign and the avatar's unit type; GetPriceSell and the
 * special-offer methods all read through it. Special offers are drawn from a Random seeded with
 * RandomNumber, so they repeat for the same seed, avatar and price list until ResetSpecialOffer
 * replaces the seed locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Base;
using Common.Generic;
using Common.Avatar;
using Common.World;
using Common.ODX;
using Message.Avatar;
using Common.Protocol;
using Message.Ressource;

namespace Player.Avatar
{
    /// <summary>
    /// Acts as its own comparer for the price list and as the receiver of the asynchronous storage
    /// reply.
    /// </summary>
    public class TDealerData : TSuper, IOnMessageReceived,IComparer< TMsgStructArtifactPrice>
    {
        int m_DealerId;

        public int DealerId
        {
            get { return m_DealerId; }
        }


        /// <summary>
        /// Null until the first price-list reply arrives, and replaced as a whole by each reply, so
        /// a Reload discards the previous entries.
        /// </summary>
        TList<TMsgStructArtifactPrice> m_PriceList;

        TList<TMsgStructDealerRandom> m_RandomList;

        public TList<TMsgStructDealerRandom> RandomList
        {
            get { return m_RandomList; }
        }

        int m_RandomNumber;

        public int RandomNumber
        {
            get { return m_RandomNumber; }
        }

        /// <summary>
        /// Local clock time computed on receipt as now plus the validity seconds sent with the
        /// reply; it uses DateTime.Now, not UTC.
        /// </summary>
        DateTime m_RandomNumberExpire;

        public DateTime RandomNumberExpire
        {
            get { return m_RandomNumberExpire; }
        }


        /// <summary>
        /// Maps each category string, as compared against TArtifact.Category, to its rank, the
        /// primary sort key in Compare.
        /// </summary>
        TDictionary<TString, int> m_DicoCategoryToOrder;

        Common.Avatar.IGetArtifactById m_GetArtifactById;

        public TDealerData(Common.Avatar.IGetArtifactById getArtifactById)
        {
            m_GetArtifactById = getArtifactById;

            m_DicoCategoryToOrder = new TDictionary<TString, int>();

            // Lower rank sorts first: armor, helmet, weapon, gem, potion, special, then treasure.
            m_DicoCategoryToOrder["CategoryArmor"] = 0;
            m_DicoCategoryToOrder["CategoryHelmet"] = 1;
            m_DicoCategoryToOrder["CategoryWeapon"] = 2;
            m_DicoCategoryToOrder["CategoryGem"] = 3;
            m_DicoCategoryToOrder["CategoryPotion"] = 4;
            m_DicoCategoryToOrder["CategorySpecial"] = 5;
            m_DicoCategoryToOrder["CategoryTreasure"] = 6;
        }

        Action m_ActionOnLoaded;

        /// <summary>
        /// Stores the id and callback before sending, so that Reload can resend the same request
        /// and the reply handler can invoke the callback.
        /// </summary>
        public void Init(int dealerId, Action actionOnLoaded)
        {
            m_DealerId = dealerId;
            m_ActionOnLoaded = actionOnLoaded;

            TMessageGetDealerPriceList message = new TMessageGetDealerPriceList();

            message.IdDealer = dealerId;

            // The reply is delivered later to OnMessageReceived on this instance, so nothing is
            // loaded yet when this call returns.
            TStorageSingleton.GetSingleton().SendDataAsync(this, message);
        }

        /// <summary>
        /// Returns a new filtered list on each call, but first sorts the stored list in place, so
        /// the stored order changes as a side effect. The sort needs every entry's artifact, which
        /// OnMessageReceived requested through GetArtifact_IFP.
        /// </summary>
        public TList<TMsgStructArtifactPrice> PriceList( TAvatarContainer avatarContainer)
        {
            TList<TMsgStructArtifactPrice> result = new TList<TMsgStructArtifactPrice>();

            if (m_PriceList != null)
            {
                m_PriceList.Sort(this);

                foreach ( TMsgStructArtifactPrice messagePrice in m_PriceList)
                {
                    if (KeepArtifact(messagePrice.IdArtifact, avatarContainer))
                    {
                        result.Add(messagePrice);
                    }
                }
            }

            return result;
        }

        public void Reload()
        {
            Init(m_DealerId, m_ActionOnLoaded);
        }

        /// <summary>
        /// Orders by category rank, then diamond-priced entries before the others, then by common
        /// price descending, then by artifact id ascending. Example: two non-diamond weapons priced
        /// 300 (x) and 120 (y) give 120.CompareTo(300) = -1, so the 300 one comes first.
        /// </summary>
        public int Compare(TMsgStructArtifactPrice  x, TMsgStructArtifactPrice  y)
        {
            TArtifact artifactX = m_GetArtifactById.GetArtifact(x.IdArtifact);
            TArtifact artifactY = m_GetArtifactById.GetArtifact(y.IdArtifact);

            int result = m_DicoCategoryToOrder[artifactX.Category].CompareTo(m_DicoCategoryToOrder[artifactY.Category]);

            if (result== 0)
            {
                if (x.IsDiamond !=y.IsDiamond)
                {
                    if (x.IsDiamond)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
                else
                {
                    // Comparing y against x, not x against y, makes higher prices sort first.
                    result = y.PriceCommon.CompareTo(x.PriceCommon);

                    if (result == 0)
                    {
                        // The final tie-break on id makes the order total. Equal-price entries
                        // therefore keep the same positions on every sort, which the index-based
                        // draws in GetSpecialOffer rely on.
                        result = artifactX.Id.CompareTo(artifactY.Id);
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Keeps an artifact only when it is found and each restriction is either zero or a match.
        /// The campaign restriction must match the storage's current campaign, and the unit-type
        /// restriction must match the avatar's unit type. A null artifact is dropped.
        /// </summary>
        bool KeepArtifact(int idArtifact, TAvatarContainer avatarContainer)
        {
            TArtifact artifact = m_GetArtifactById.GetArtifact(idArtifact);

            if (artifact != null)
            {
                if (artifact.IdCampaignOrZero == 0 || artifact.IdCampaignOrZero == TStorageSingleton.GetSingleton().IdCampaign)
                {
                    TAvatarStaticInfo avatarSTi = avatarContainer.GetAvatarStaticInfo();

                    if (artifact.IdAvatarUnitTypeOrZero == 0 || artifact.IdAvatarUnitTypeOrZero == avatarSTi.IdAvatarUnitType)
                    {
                        return true;
                    }
                }
            }

            return false;   
        }

        /// <summary>
        /// Looks the instance up in the avatar's filtered price list, so an artifact the dealer
        /// does not list, or that the filter drops, sells for 0. Bonus-capable items also get the
        /// echelon multiplier: a quality price of 50 at echelon 2 becomes 70.
        /// </summary>
        public int GetPriceSell(TArtifactInstance artifactInstance, TAvatarContainer avatarContainer)
        {
            TArtifact artifact = m_GetArtifactById.GetArtifact (artifactInstance.IdArtifact);

            foreach (TMsgStructArtifactPrice messagePrice in PriceList(avatarContainer))
            {
                if (artifactInstance.IdArtifact==messagePrice.IdArtifact)
                {
                    int price;
                    
                    price = messagePrice.GetPriceSellFromQuality(artifactInstance.Quality(artifact));

                    if (artifact.CanProvideRareBonus())
                    {
                        price = Player.Helper.THelperArtifact.MultiplyPriceWithEchelon(price, artifactInstance.Echelon);
                    }
                    
                    return price;
                }
            }

            return 0;
        }

        /// <summary>
        /// Ignores other message types. The list is rebuilt entry by entry so that each artifact
        /// can be requested, and the callback runs last, after every field has been set.
        /// </summary>
        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetDealerPriceList)
            {
                TMessageGetDealerPriceList messageTyped = message as TMessageGetDealerPriceList;

                #region m_PriceList
                m_PriceList = new TList<TMsgStructArtifactPrice>();

                foreach (TMsgStructArtifactPrice messageStructArtifactPrice in messageTyped.PriceList)
                {
                    m_PriceList.Add(messageStructArtifactPrice);

                    m_GetArtifactById.GetArtifact_IFP(messageStructArtifactPrice.IdArtifact);
                }
                #endregion m_PriceList
                
                m_RandomList = messageTyped.RandomList;

                m_RandomNumber = messageTyped.RandomNumber;
                
                m_RandomNumberExpire = DateTime.Now.AddSeconds(messageTyped.RandomNumberValidityInSeconds);

                m_ActionOnLoaded();
            }
        }

        /// <summary>
        /// Builds nbEpic epic offers, then nbRare rare ones, then nbUnco uncommon ones, all from
        /// one shared Random, so the order of the loops decides which draws each quality gets.
        /// Returns an empty list when no listed item qualifies, so the retry loop in
        /// GetSpecialOffer never runs on a list without a candidate.
        /// </summary>
        public TList<TPair<TArtifactInstance, int>> GetSpecialOfferList(int nbEpic, int nbRare, int nbUnco, TAvatarContainer avatarContainer)
        {
            TList<TPair<TArtifactInstance, int>> result = new TList<TPair<TArtifactInstance, int>>();

            // Seeding with RandomNumber makes the offers repeat until ResetSpecialOffer changes
            // the seed.
            System.Random random = new Random(this.RandomNumber);

            if (!PriceList(avatarContainer).Exists(IsSpecialOfferCandidate))
            {
                return result;
            }

            for (int i = 0; i < nbEpic; i++)
            {
                result.Add(GetSpecialOffer(EArtifactInstanceQuality.Epic, random, avatarContainer));
            }

            for (int i = 0; i < nbRare; i++)
            {
                result.Add(GetSpecialOffer(EArtifactInstanceQuality.Rare, random, avatarContainer));
            }

            for (int i = 0; i < nbUnco; i++)
            {
                result.Add(GetSpecialOffer(EArtifactInstanceQuality.Uncommon, random, avatarContainer));
            }

            return result;
        }

        /// <summary>
        /// A special offer may only be a droppable, not unique, bonus-capable and non-diamond item.
        /// </summary>
        bool IsSpecialOfferCandidate(TMsgStructArtifactPrice messagePrice)
        {
            TArtifact artifact = m_GetArtifactById.GetArtifact(messagePrice.IdArtifact);

            return !artifact.IsUniqueForPlayer && !artifact.CantBeDropped && artifact.CanProvideRareBonus() && !messagePrice.IsDiamond;
        }

        /// <summary>
        /// Retries until it draws a special offer candidate. The counter is never checked;
        /// GetSpecialOfferList calls this only when such an item exists.
        /// </summary>
        TPair<TArtifactInstance, int> GetSpecialOffer(EArtifactInstanceQuality quality, System.Random random, TAvatarContainer avatarContainer)
        {
            int cptForSafety = 0;
            TList<TMsgStructArtifactPrice> priceList = this.PriceList(avatarContainer);
            
            int index;
            TMsgStructArtifactPrice messagePrice;
            TArtifactInstance artifactInstance;
            TArtifact artifact;
            
            do
            {
                cptForSafety++;

                // The avatar id shifts each draw, so one seed gives different picks for different
                // avatars. Example: Next() = 10, id 7 and 5 entries give index 17 % 5 = 2.
                index = (random.Next() + avatarContainer.IdOrZero) % (priceList.Count);

                messagePrice = priceList[index];

                artifactInstance = new TArtifactInstance (messagePrice.IdArtifact);

                artifact = this.m_GetArtifactById.GetArtifact(artifactInstance.IdArtifact);
            }
            while (!IsSpecialOfferCandidate(messagePrice));

            // The rare bonus and then the echelon increase each take the next value from the
            // shared Random, so reordering these calls changes every later offer in the list.
            artifactInstance.IncreaseWithRandomRareBonus(artifact, quality, random.Next() + avatarContainer.IdOrZero, TStorageSingleton.GetSingleton().IsArcadeMode);

            int echelon = Player.Helper.THelperArtifact.LevelToEchelon (avatarContainer.Level);
            artifactInstance.IncreaseWithEchelon(artifact, echelon, random.Next() + avatarContainer.IdOrZero, TStorageSingleton.GetSingleton().IsArcadeMode);
                        
            // The price is the dealer's price for this quality, scaled by the echelon of the
            // avatar's level; for example, 100 at echelon 1 gives 120.
            int price = Player.Helper.THelperArtifact.MultiplyPriceWithEchelon(messagePrice.GetPriceFromQuality(quality), echelon);

            TPair<TArtifactInstance, int> pair = new TPair<TArtifactInstance, int>(artifactInstance, price);

            return pair;
        }

        /// <summary>
        /// When price is positive, removes that much gold from the avatar's equipment. It then
        /// picks a new seed different from the current one, so the next GetSpecialOfferList draws
        /// from a new sequence. It logs the charge only for a paid reset by an avatar with a
        /// nonzero id.
        /// </summary>
        public void ResetSpecialOffer(int price, TAvatarContainer avatarContainer)
        {
            if (price>0)
            {
                // The avatar's equipment is replaced by a modified clone rather than changed in
                // place.
                TEquipment equipment = avatarContainer.Equipment.CloneAndRemoveArtifact(new TArtifactInstance(TArtifactConst.GOLD), price);

                avatarContainer.SetEquipment(equipment);
            }

            int newRandomNumber;
            do
            {
                // Redraws until the value differs, so a reset always changes the seed.
                newRandomNumber = RandomIntBetweenZeroAnd(1000000);
            } 
            while (newRandomNumber==m_RandomNumber);

            m_RandomNumber = newRandomNumber;
            {
                if(price>0&&avatarContainer.IdOrZero!=0)
                {
                    // The log entry uses SPECIAL_OFFER_RESET as its artifact id and zeros for unit
                    // type, location and level.
                    Message.Avatar.TMessageLogAvatarTransactionAsync logTransaction=new Message.Avatar.TMessageLogAvatarTransactionAsync();
                    logTransaction.IdArtifactOrZero=Common.Avatar.TArtifactConst.SPECIAL_OFFER_RESET;
                    logTransaction.IdUnitTypeVerOrZero=0;
                    logTransaction.IdAvatar=avatarContainer.IdOrZero;
                    logTransaction.Location=0;
                    logTransaction.Price=price;
                    logTransaction.Level=0;
                    TStorageSingleton.GetSingleton().FireMessageAsync(logTransaction);
                    
                }
            }
        }
    }
}
