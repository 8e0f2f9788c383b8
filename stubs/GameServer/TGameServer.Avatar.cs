// Stands in for the game's server: an avatar's sheet and equipment.
using System;

using Common.Avatar;
using Common.Protocol;
using Message.Avatar;
using Message.Ressource;
using Message.User;

namespace GameServer
{
    public partial class TGameServer
    {
        /// <summary>
        /// Messages of the avatar sheet and the equipment tab (level-up, skills, artifacts, potions); null for any other message.
        /// </summary>
        private TMessage AnswerAvatar(TMessage message, TServerUser user)
        {
            if (message is TMessageSetAvatarEquipment)
            {
                TMessageSetAvatarEquipment equipment = message as TMessageSetAvatarEquipment;
                TServerAvatar avatar = m_State.FindAvatar(user, equipment.IdAvatar);
                if (avatar == null || equipment.Equipment == null)
                {
                    return Error("No avatar " + equipment.IdAvatar + " or no equipment");
                }
                // Bag places and gem slots come only with their diamonds (BuyAvatarSlot_IFN).
                equipment.Equipment.BagSizeLevel = avatar.Equipment == null ? 0 : avatar.Equipment.BagSizeLevel;
                if (equipment.Equipment is TEquipmentCampaign2)
                {
                    ((TEquipmentCampaign2)equipment.Equipment).UnlockedSlots = avatar.Equipment is TEquipmentCampaign2 ? ((TEquipmentCampaign2)avatar.Equipment).UnlockedSlots : 0;
                }
                avatar.Equipment = equipment.Equipment;
                return equipment;
            }
            if (message is TMessageSetAvatarCaracteristics)
            {
                // The skill points spent can't pass the avatar's level (one point per level).
                TMessageSetAvatarCaracteristics caracteristics = message as TMessageSetAvatarCaracteristics;
                TServerAvatar avatar = m_State.FindAvatar(user, caracteristics.IdAvatar);
                if (avatar == null || caracteristics.Caracteristics == null)
                {
                    return Error("No avatar " + caracteristics.IdAvatar + " or no caracteristics");
                }
                if (caracteristics.Caracteristics.SkillValuesAlreadyIncreased(true) > avatar.Level)
                {
                    return Error("Avatar " + avatar.Id + " of level " + avatar.Level + " can't spend " + caracteristics.Caracteristics.SkillValuesAlreadyIncreased(true) + " skill points");
                }
                avatar.Caracteristics = caracteristics.Caracteristics;
                return caracteristics;
            }
            if (message is TMessageLogAvatarTransactionAsync)
            {
                TMessageLogAvatarTransactionAsync transaction = message as TMessageLogAvatarTransactionAsync;
                TServerAvatar avatar = m_State.FindAvatar(user, transaction.IdAvatar);
                if (avatar == null)
                {
                    return Error("No avatar " + transaction.IdAvatar);
                }
                avatar.Transactions.Add(transaction);
                return transaction;
            }
            return null;
        }

        /// <summary>
        /// A bag place or a gem slot paid in diamonds (TMessageSpendUserDiamond): the price is the one
        /// the avatar's stored equipment asks, and the place is added to it. Null when the spend is for
        /// something else or is right, else the error.
        /// </summary>
        private TMessage BuyAvatarSlot_IFN(TMessageSpendUserDiamond spend, TServerUser user)
        {
            bool isBag = spend.TargetProductType == TTargetProductTypeConst.MORE_BAG_SLOT;
            if (!isBag && spend.TargetProductType != TTargetProductTypeConst.MORE_GEM_SLOT)
            {
                return null;
            }
            TServerAvatar avatar = m_State.FindAvatar(user, spend.AvatarId);
            TEquipment equipment = avatar == null ? null : avatar.Equipment;
            if (equipment == null || (!isBag && !(equipment is TEquipmentCampaign2)))
            {
                return Error("No avatar " + spend.AvatarId + " with such a slot");
            }
            int price = isBag ? equipment.PriceMoreSlotDiamond() : equipment.PriceMoreGemSlotDiamond();
            if (spend.Diamond < price)
            {
                return Error("A slot costs " + price + " diamonds, not " + spend.Diamond);
            }
            if (isBag)
            {
                equipment.BagSizeLevel++;
            }
            else
            {
                ((TEquipmentCampaign2)equipment).UnlockedSlots++;
            }
            return null;
        }
    }
}
