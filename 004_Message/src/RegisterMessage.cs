/*
 * Registers the program's message and structure types with a TODX instance, and supplies the code
 * that turns splash weapons, weapons and artifacts into small interface layouts made of icons and
 * text. RegisterAll first stores the three layout builders in static function fields of
 * TWeaponSplash, TWeapon and TArtifact, so later calls through those fields run the methods below.
 * It then registers the types in a fixed sequence and copies odx.VersionKey into a static field
 * partway through. Each builder creates 20 by 20 icons from the TConst singleton and pairs each
 * icon with text in a horizontal grid. It then stacks the rows with vertical grids, so the order
 * of the grid nesting is the order on screen. Most labels go through the supplied IGetI18NValue,
 * but a few signed counts and percentages are built directly with the invariant culture.
 */
using Common.Avatar;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Common.Unit;
using Message.Ressource;
using System;

namespace Message
{
    /// <summary>
    /// Holds only static members: the version key copied from odx, the registration routine and the
    /// three layout builders. No instance is ever needed.
    /// </summary>
    public class RegisterMessage
    {
        /// <summary>
        /// Keeps the int default of 0 until RegisterAll runs. After that it holds the value
        /// odx.VersionKey had at the moment of the copy, which comes before the last seven
        /// registrations. Being an int, it is copied by value, so later changes on odx do not reach
        /// this field.
        /// </summary>
        public static int VersionKey;

        /// <summary>
        /// The three function fields are assigned before any registration. If a RegisterType call
        /// throws, the builders are already hooked up, but the types after the failing call are not
        /// registered and VersionKey may still be 0. Call it before anything reaches
        /// TWeaponSplash.m_FuncGetDoc, TWeapon.m_FuncFillDoc or TArtifact.m_FuncFillDoc, since
        /// those fields get their values only here.
        /// </summary>
        public static void RegisterAll (TODX odx)
        {
            // Method group conversions replace whatever these static fields held before. From here
            // on, those types reach WeaponSplashGetDoc, WeaponFillDoc and ArtifactFillDoc
            // directly.
            TWeaponSplash.m_FuncGetDoc = WeaponSplashGetDoc;
            TWeapon.m_FuncFillDoc = WeaponFillDoc;
            TArtifact.m_FuncFillDoc = ArtifactFillDoc;

            // This is the only registration that passes a third argument, 500; every other call
            // passes just the type and true.
            odx.RegisterType (typeof (Message.Base.TMessageError), true, 500);
            odx.RegisterType (typeof (Message.Base.TMessageBug), true);
            odx.RegisterType (typeof (Message.Base.TMessageOk), true);
            odx.RegisterType (typeof (Message.User.TMessageGetVersion), true);
            odx.RegisterType (typeof (Message.Base.TMessageChat), true);
            odx.RegisterType (typeof (Message.Base.TMessageAssertAsync), true);
            odx.RegisterType (typeof (Message.Common.TMessageId), true);
            odx.RegisterType (typeof (Message.Common.TMessageIdVerIdVer), true);
            odx.RegisterType (typeof (Message.Common.TMessageIdVerIdVerStatus), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserConfig), true);


            odx.RegisterType (typeof (Message.Image.TMsgStructImageGroupItem), true);
            odx.RegisterType (typeof (Message.Image.TMessageImageGroup), true);


            odx.RegisterType (typeof (Message.Image.TMessageCreateNewImage), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructIntString), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructInt), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructIntDouble), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructString), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructStringList), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructVariant), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructProperty), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructTree), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructVariantList), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructTable), true);
            odx.RegisterType (typeof (Message.Table.TMessageReturnTable), true);
            odx.RegisterType (typeof (Message.Image.TMsgStructImage), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUser), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserGroupMembership), true);
            odx.RegisterType (typeof (Message.User.TMsgStructInfo), true);
            odx.RegisterType (typeof (Message.User.TMsgStructInfoTextToTranslate), true);
            odx.RegisterType (typeof (Message.User.TMsgStructInfoTextToTranslateWithDate), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserDetail), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckPassword), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckJoomlaSession), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckJoomlaSessionFailed), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckFacebook), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckKongregate), true);
            odx.RegisterType (typeof (Message.User.TMessageCheckUnity), true);
            odx.RegisterType (typeof (Message.User.TMessageKongregateLoginChanged), true);
            odx.RegisterType (typeof (Message.User.TMessageChangePassword), true);
            odx.RegisterType (typeof (Message.User.TMessageGetUserList), true);
            odx.RegisterType (typeof (Message.User.TMessageCreateNewUser), true);
            odx.RegisterType (typeof (Message.Image.TMessageGetImageDetail), true);
            odx.RegisterType (typeof (Message.Image.TMessageUpdateImage), true);
            odx.RegisterType (typeof (Message.Animation.TMsgStructAnimationKey), true);
            odx.RegisterType (typeof (Message.Animation.TMessageCreateNewAnimation), true);
            odx.RegisterType (typeof (Message.Animation.TMessageUpdateAnimation), true);
            odx.RegisterType (typeof (Message.Animation.TMessageGetAnimation), true);


            odx.RegisterType (typeof (Message.Common.TMsgStructUpdate), true);
            odx.RegisterType (typeof (Message.Directory.TMessageGetUpdate), true);
            odx.RegisterType (typeof (Message.Animation.TMessageGetAnimationUpdate), true);
            odx.RegisterType (typeof (Message.Image.TMessageCreateCopyImage), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructPoint), true);
            odx.RegisterType (typeof (Message.Common.TMsgStructPolygon), true);
            odx.RegisterType (typeof (Message.Unit.TUnitTemplateData), true);
            odx.RegisterType (typeof (Message.Unit.TMsgStructUnitTemplate), true);
            odx.RegisterType (typeof (Message.Unit.TMessageGetUnitTemplateList), true);
            odx.RegisterType (typeof (Message.FX.TMsgStructFXTimeInterval), true);

            odx.RegisterType (typeof (Message.Unit.TMessageGetUnitType), true);
            odx.RegisterType (typeof (Message.Unit.TMessageCreateNewUnitType), true);
            odx.RegisterType (typeof (Message.Unit.TMessageUpdateUnitType), true);


            odx.RegisterType (typeof (Message.Unit.TMessageGetUnitTypeUpdate), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetWorldPersistentData), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetExploredMap), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetFinishedMap), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetFinishedCampaign), true);
            odx.RegisterType (typeof (Message.Map.TMessageAskExploredMap), true);
            odx.RegisterType (typeof (Message.Map.TMessageCreateNewMap), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetMap), true);
            odx.RegisterType (typeof (Message.User.TMessageGetUserIdFacebook), true);
            odx.RegisterType (typeof (Message.Map.TMessageUpdateMap), true);


            odx.RegisterType (typeof (Message.Map.TMessageGetMapUpdate), true);
            odx.RegisterType (typeof (Message.Text.TMessageReturnText), true);
            odx.RegisterType (typeof (Message.Text.TMessageRetrieveServerLog), true);


            odx.RegisterType (typeof (Message.FX.TMsgStructFXDepend), true);

            odx.RegisterType (typeof (Message.FX.TMessageGetFX), true);
            odx.RegisterType (typeof (Message.FX.TMessageCreateNewFX), true);
            odx.RegisterType (typeof (Message.FX.TMessageUpdateFX), true);


            odx.RegisterType (typeof (Message.FX.TMessageGetFXUpdate), true);
            odx.RegisterType (typeof (Message.Map.TMsgStructScenarioType), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetScenarioTypeList), true);
            odx.RegisterType (typeof (Message.Directory.TMsgStructDirectoryItem), true);


            odx.RegisterType (typeof (Message.Directory.TAssetFilter), true);

            odx.RegisterType (typeof (Message.Directory.TMessageGetDirectory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageRenameDirectory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageCreateDirectory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageDeleteDirectory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageMoveDirectory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageMoveAsset), true);
            odx.RegisterType (typeof (Message.Directory.TMessageFindAsset), true);
            odx.RegisterType (typeof (Message.Directory.TMessagePublishAsset), true);
            odx.RegisterType (typeof (Message.Directory.TMessageGetAssetHistory), true);
            odx.RegisterType (typeof (Message.Directory.TMessageSearchInPublishedSpace), true);

            odx.RegisterType (typeof (Message.User.TMessageGetBigBrother), true);
            odx.RegisterType (typeof (Message.User.TMessageBigBrother), true);
			
            odx.RegisterType (typeof (Message.Game.TMessageSubscribe), true);
            odx.RegisterType (typeof (Message.Game.TMessageUnsubscribe), true);
            odx.RegisterType (typeof (Message.Game.TMessageCreateGame), true);
            odx.RegisterType (typeof (Message.User.TMessageGetUserInfo), true);
			
            odx.RegisterType (typeof (Message.User.TMessageRunQuery), true);
            odx.RegisterType (typeof (Message.User.TMsgStructQuery), true);
            odx.RegisterType (typeof (Message.User.TMessageGetQueryList), true);
			
            odx.RegisterType (typeof (Message.Map.TMsgStructResource), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetResourceList), true);
			
            odx.RegisterType (typeof (Message.Game.TMessageCreateSoloGame), true);
            odx.RegisterType (typeof (Message.Game.TMessageAddXPFromKill), true);

            odx.RegisterType (typeof (Message.Game.TMessageSaveSinglePlayerGameStats), true);

            odx.RegisterType (typeof (Message.Game.TMessageAbandonSoloGame), true);
            odx.RegisterType (typeof (Message.User.TMsgStructXP), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetHighScore), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetHighScoreList), true);
			
            odx.RegisterType (typeof (Message.Sound.TMsgSound), true);

            odx.RegisterType (typeof (Message.Sound.TMessageCreateCopySound), true);

            odx.RegisterType (typeof (Message.Sound.TMessageCreateNewSound), true);

            odx.RegisterType (typeof (Message.Sound.TMessageGetSoundRawList), true);
            odx.RegisterType (typeof (Message.Sound.TMessageSetSoundStatus), true);
            odx.RegisterType (typeof (Message.Sound.TMessageUpdateSound), true);

            odx.RegisterType (typeof (Message.Avatar.TMessageGetDefaultAvatar), true);
            odx.RegisterType (typeof (Message.Game.TMsgStructGamePerf), true);
            odx.RegisterType (typeof (Message.Animation.TMessageCreateNewAnimationAndImages), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructAvatar), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetAvatarList), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageCreateAvatar), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructCampaignMap), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructDealer), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetAvatarCampaign), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructArtifact), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetArtifact), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetArtifactTypeList), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetArtifactList), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetAvatarEquipment), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetAvatarEquipment), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetAvatarCaracteristics), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetAvatarUnitType), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetAvatarUnitTypeList), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageSetAvatarUnitType), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructCampaign), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetCampaign), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetCampaignImages), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetDealerList), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructArtifactPrice), true);
            odx.RegisterType (typeof (Message.Avatar.TMsgStructDealerRandom), true);
            odx.RegisterType (typeof (Message.Avatar.TMessageGetDealerPriceList), true);

            odx.RegisterType (typeof (Message.User.TMessageGetCredit), true);
            odx.RegisterType (typeof (Message.User.TMessageCreateCredit), true);
            odx.RegisterType (typeof (Message.I18N.TMsgLangage), true);
            odx.RegisterType (typeof (Message.I18N.TMessageGetLangageList), true);
            odx.RegisterType (typeof (Message.I18N.TMessageAssignI18NToCampaignAsync), true);
            odx.RegisterType (typeof (Message.I18N.TMessageCreateI18NEntry_IFNAsync), true);
            odx.RegisterType (typeof (Message.I18N.TMsgI18NDicoItem), true);
            odx.RegisterType (typeof (Message.I18N.TI18NDico), true);
            odx.RegisterType (typeof (Message.I18N.TMessageI18NDico), true);
            odx.RegisterType (typeof (Message.I18N.TMsgI18NValue), true);
            odx.RegisterType (typeof (Message.I18N.TMsgI18NEntry), true);
            odx.RegisterType (typeof (Message.I18N.TMessageGetAllI18N), true);
            odx.RegisterType (typeof (Message.I18N.TMessageUpdateI18NValue), true);
            odx.RegisterType (typeof (Message.I18N.TMessageGetI18NEntry), true);
            odx.RegisterType (typeof (Message.Map.TMsgStructPlayableMap), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetPlayable), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetPlayableDetail), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserGift), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserGiftGold), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserGiftDiamond), true);
            odx.RegisterType (typeof (Message.User.TMsgStructUserGiftArtifact), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageEditor), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageScenario), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageOutGameGUI), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageInGameGUI), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageMouse), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImageUnit), true);
            odx.RegisterType (typeof (Message.Ressource.TConstImage), true);
            odx.RegisterType (typeof (Message.Ressource.TConstFX), true);
            odx.RegisterType (typeof (Message.Ressource.TBoxImage), true);
            odx.RegisterType (typeof (Message.Ressource.TConstCampaign), true);
            odx.RegisterType (typeof (Message.Ressource.TConstSound), true);
            odx.RegisterType (typeof (Message.Ressource.TConstMap), true);
            odx.RegisterType (typeof (Message.Ressource.TConstUnit), true);
            odx.RegisterType (typeof (Message.Ressource.TConst), true);
            odx.RegisterType (typeof (Message.Map.TMsgStructPublishedMap), true);
            odx.RegisterType (typeof (Message.Map.TMsgStructGroupPublishedMapList), true);
            odx.RegisterType (typeof (Message.Map.TMessageGetPublishedMapList), true);
            odx.RegisterType (typeof (Message.Map.TMessageCreatePublishedMap), true);
            odx.RegisterType (typeof (Message.Map.TMessageUpdatePublishedMap), true);
            odx.RegisterType (typeof (Message.Map.TMessageSetMapRatingAsync), true);
            odx.RegisterType (typeof (Message.User.TMessageGetUserDiamond), true);
            odx.RegisterType (typeof (Message.User.TMessageSpendUserDiamond), true);
            odx.RegisterType (typeof (Message.User.TMessageSaveUserConfig), true);
            odx.RegisterType (typeof (Message.User.TMessageSaveUserKeyboard), true);
            odx.RegisterType (typeof (Message.Directory.TMessageGetAssetDetail), true);

            odx.RegisterType(typeof(Message.Avatar.TMessageGetAvatarGameList),true);

            odx.RegisterType(typeof(Message.Avatar.TMessageLogAvatarTransactionAsync),true);


            odx.RegisterType (typeof (Message.User.TMessageLinkUserToFacebook), true);
            odx.RegisterType (typeof (Message.User.TMessageGetMultiplayerLadder), true);

            odx.RegisterType (typeof (Message.User.TMessageGetFacebookRequestExcludedUserList), true);
            odx.RegisterType (typeof (Message.User.TMessageRegisterFacebookRequest), true);

            odx.RegisterType(typeof(Message.Product.TMsgStructProduct),true);
            odx.RegisterType(typeof(Message.Product.TMessageGetProductList),true);

            odx.RegisterType(typeof(Message.Action.TServerActionAction),true);
            odx.RegisterType(typeof(Message.Action.TServerAction),true);
            odx.RegisterType(typeof(Message.Action.TMessageExecuteServerAction),true);

            odx.RegisterType(typeof(Message.Action.TServerActionActionList),true);
            odx.RegisterType(typeof(Message.Action.TServerActionActionAddGoldToAvatar),true);
            odx.RegisterType(typeof(Message.Action.TServerActionActionAddCreditToUser),true);
            odx.RegisterType(typeof(Message.Action.TServerActionActionAddSubscriptionToUser),true);

            odx.RegisterType(typeof(Message.Config.TMessageGetConfig),true);

            odx.RegisterType(typeof(Message.User.TMessageConsumeKongregateInventory),true);


            odx.RegisterType(typeof(Message.Action.TOutGameAction),true);
            odx.RegisterType(typeof(Message.Action.TOutGameActionLoadPage),true);
            odx.RegisterType(typeof(Message.Action.TOutGameActionPopup),true);
            odx.RegisterType(typeof(Message.Action.TOutGameActionList),true);
            odx.RegisterType(typeof(Message.Action.TMessageUpdateTrackingAsync),true);
            odx.RegisterType(typeof(Message.Action.TMessageGetTrackingId),true);

            odx.RegisterType(typeof(Message.User.TMessageKongregateAuthenticate),true);

            odx.RegisterType(typeof(Message.User.TMsgStructCasinoLine),true);
            odx.RegisterType(typeof(Message.User.TMessageGetCasino),true);

            odx.RegisterType(typeof(Message.Avatar.TMessagePlayCasino),true);

            odx.RegisterType(typeof(Message.User.TMsgStructAchievementSimple),true);
            odx.RegisterType(typeof(Message.User.TMsgStructAchievement),true);
            odx.RegisterType(typeof(Message.User.TMessageGetCampaignAchievement),true);
            odx.RegisterType(typeof(Message.User.TMessageSendAchievementValueAsync),true);
            odx.RegisterType(typeof(Message.User.TMessageGetUserAchievement),true);
            
            odx.RegisterType(typeof(Message.Avatar.TMessageDeleteAvatar),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackImageTransformed),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackImage),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackSound),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackImageDetail),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackAnimation),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackFX),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPackUnitType),true);
            odx.RegisterType(typeof(Message.DataPack.TDataPack),true);
            odx.RegisterType(typeof(Message.Unit.TMessageGetUnitTypeHeaderList),true);
            odx.RegisterType(typeof(Message.User.TMsgStructGift),true);
            odx.RegisterType(typeof(Message.User.TMessageGetUserGiftList),true);
            odx.RegisterType(typeof(Message.User.TMessageCancelUserGift),true);
            odx.RegisterType(typeof(Message.Avatar.TMessageGetAvatarStatOnMap),true);
            odx.RegisterType(typeof(Message.User.TMessageKongregateSubmitStatistic),true);
            odx.RegisterType(typeof(Message.User.TMessageAddProduct),true);

            odx.RegisterType(typeof(Message.User.TMessageGetURL),true);

            // Reads the version key in the middle of the sequence, after every registration above
            // and before the seven below. Moving this line changes which registrations odx has
            // received at the moment of the read.
            RegisterMessage.VersionKey=odx.VersionKey;

            // These registrations run after VersionKey was copied, so nothing they do to odx can
            // change the value stored in the static field.
            odx.RegisterType(typeof(Message.User.TMsgStructKeyValue),true);
            odx.RegisterType(typeof(Message.User.TMessageFreeData),true);

            odx.RegisterType(typeof(Message.User.TMsgStructStatistics),true);
            odx.RegisterType(typeof(Message.User.TMessageGetStatisticsList),true);
            odx.RegisterType(typeof(Message.User.TMsgStructUserStatistics),true);
            odx.RegisterType(typeof(Message.User.TMessageGetStatistics),true);

            // Ends the sequence. The method returns nothing, and its only effects are the calls on
            // odx and the four static assignments.
            odx.RegisterType(typeof(Message.User.TMessageSetUserName),true);
        }

        /// <summary>
        /// Builds one horizontal row: a radius icon with its range text, followed by a second icon
        /// with a "+N" hit count when MaximumNumberOfUnitHit is below 10. The radius pair is always
        /// built, so the result is never null. With a count of 3 the row reads radius icon, range
        /// text, count icon, "+3". With 10 or more, only the radius pair is returned.
        /// </summary>
        public static TInterfaceBuilder WeaponSplashGetDoc (TWeaponSplash weaponSplash, IGetI18NValue getI18NValue)
        {
            TInterfaceBuilder builderRadiusGridHorizontal;
            TInterfaceBuilder builderNumberOfUnitGridHorizontal;

            // Icons are ints taken from the TConst singleton, and every icon in the three builders
            // gets the same fixed 20 by 20 size.
            TInterfaceBuilderImage builder0 = new TInterfaceBuilderImage ();
            builder0.Image = TConst.GetSingleton ().Image.Unit.SplashRadiusIcon;
            builder0.Width = 20;
            builder0.Height = 20;
            TInterfaceBuilderNotTranslatedText builder1 = new TInterfaceBuilderNotTranslatedText ();
            // The lookup key is the whole phrase, "Range " plus the output of
            // THelperRootMez.RangeToText, so each distinct formatted radius is passed to
            // GetI18NValue as a separate string. The first argument is true in every GetI18NValue
            // call in this file.
            builder1.Text = getI18NValue.GetI18NValue (true, "Range " + THelperRootMez.RangeToText (weaponSplash.SplashRadius));
            builder1.IsVerdana = true;
            // Icon and text go side by side in one horizontal grid, and this pair is the base of
            // the returned row.
            builderRadiusGridHorizontal = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder0, builder1);

            // Null here means there is no count pair; only the branch below sets it.
            builderNumberOfUnitGridHorizontal = null;
            // Any count below 10 passes, including zero and negative values. 0 shows "+0", and -2
            // shows the plus sign followed by the number's own minus sign.
            if (weaponSplash.MaximumNumberOfUnitHit < 10) {
                TInterfaceBuilderImage builder2 = new TInterfaceBuilderImage ();
                builder2.Image = TConst.GetSingleton ().Image.Unit.SplashNumberOfUnitIcon;
                builder2.Width = 20;
                builder2.Height = 20;
                TInterfaceBuilderNotTranslatedText builder3 = new TInterfaceBuilderNotTranslatedText ();
                // The count skips GetI18NValue and is formatted with the invariant culture, so the
                // digits do not depend on the current locale.
                builder3.Text = "+" + weaponSplash.MaximumNumberOfUnitHit.ToString (System.Globalization.CultureInfo.InvariantCulture);
                builder3.IsVerdana = true;
                builderNumberOfUnitGridHorizontal = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder2, builder3);
            }
            // With both pairs present, two horizontal grids are nested inside a third, so the
            // count pair sits to the right of the radius pair.
            if (builderNumberOfUnitGridHorizontal != null) {
                return TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builderRadiusGridHorizontal, builderNumberOfUnitGridHorizontal);
            } else {
                return builderRadiusGridHorizontal;
            }

        }


        /// <summary>
        /// Stacks one row per non-zero artifact bonus into a vertical column, in the fixed order
        /// agility, strength, intelligence, damage, critical, luck, wisdom, life recovery and mana
        /// recovery. In arcade mode the six attribute rows are skipped, while the critical, life
        /// recovery and mana recovery rows still appear. If every check fails, the method returns
        /// null, so callers must handle a missing column.
        /// </summary>
        public static TInterfaceBuilder ArtifactFillDoc (TArtifact artifact, IGetI18NValue getI18NValue, bool isArcadeMode, bool isSmall, int echelon)
        {
            // Collects the column as it grows and stays null until the first non-zero bonus. Each
            // later row wraps the column so far together with the new row in a vertical grid,
            // giving a left-nested chain such as ((agility, strength), critical).
            TInterfaceBuilder builderHp = null;       
            // The bonus is read for the given echelon. Any non-zero value, positive or negative,
            // adds the row, and attribute rows show only the icon, with no number.
            if ((artifact.GetBonusAgility (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.AgilityIcon;
                builder.Width=20;
                builder.Height = 20;

                // This is the first block, so builderHp is always null here and the icon starts
                // the column.
                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Strength uses the same test as agility: a non-zero value for this echelon and no
            // arcade mode. If agility already added a row, strength is wrapped below it.
            if ((artifact.GetBonusStrength (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.StrengthIcon;
                builder.Width=20;
                builder.Height = 20;

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Intelligence also shows as an icon alone, placed under any agility and strength rows
            // already collected.
            if ((artifact.GetBonusIntelligence (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.IntelligenceIcon;
                builder.Width=20;
                builder.Height = 20;

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // This damage bonus is the artifact's, read per echelon, and is separate from the
            // damage figure WeaponFillDoc displays for weapons.
            if ((artifact.GetBonusDamage (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.DamageIcon;
                builder.Width=20;
                builder.Height = 20;

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Critical is the first row that does not check isArcadeMode. Unlike the attribute
            // rows above, it pairs its icon with a signed percentage.
            if ((artifact.GetBonusPercentCritical (echelon) != 0)) {
                int bonus = artifact.GetBonusPercentCritical (echelon);
                TInterfaceBuilderImage builder1 = new TInterfaceBuilderImage ();
                builder1.Image = TConst.GetSingleton ().Image.Unit.CriticalDamageIcon;
                builder1.Width=20;
                builder1.Height = 20;
                TInterfaceBuilderNotTranslatedText builder2 = new TInterfaceBuilderNotTranslatedText ();
                // Positive values get an explicit plus, and negative ones keep their own minus: 5
                // gives "+5%" and -5 gives "-5%". Zero never reaches here because of the outer
                // test.
                if (bonus > 0) {
                    builder2.Text = "+" + bonus.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                } else {
                    builder2.Text = bonus.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                }

                builder2.IsVerdana=true;

                // The icon and percentage are joined side by side first, and the whole pair
                // becomes one row of the column.
                TInterfaceBuilder builder=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(builder1,builder2);

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Luck returns to the arcade-gated, icon-only pattern and lands below the critical row
            // when both are present.
            if ((artifact.GetBonusLuck (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.LuckIcon;
                builder.Width=20;
                builder.Height = 20;

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Wisdom is the last of the six attribute rows that arcade mode hides.
            if ((artifact.GetBonusWisdom (echelon) != 0) && (!isArcadeMode)) {
                TInterfaceBuilderImage builder = new TInterfaceBuilderImage ();
                builder.Image = TConst.GetSingleton ().Image.Unit.WisdomIcon;
                builder.Width=20;
                builder.Height = 20;

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }

            // Life and mana recovery are read from properties rather than per-echelon methods, so
            // the echelon does not change them. Like critical, they ignore arcade mode and show a
            // signed percentage.
            if ((artifact.BonusLifeRecoveryPercent != 0)) {
                TInterfaceBuilderImage builder1 = new TInterfaceBuilderImage ();
                builder1.Image = TConst.GetSingleton ().Image.Unit.LifeRecoveryIcon;
                builder1.Width=20;
                builder1.Height = 20;
                TInterfaceBuilderNotTranslatedText builder2 = new TInterfaceBuilderNotTranslatedText ();
                // Uses the same sign rule as critical: a plus is prefixed only for positive
                // values, and the invariant culture fixes the number format.
                if (artifact.BonusLifeRecoveryPercent > 0) {
                    builder2.Text = "+" + artifact.BonusLifeRecoveryPercent.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                }else{
                    builder2.Text = artifact.BonusLifeRecoveryPercent.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                }
                builder2.IsVerdana=true;

                TInterfaceBuilder builder=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(builder1,builder2);

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Mana recovery is the last block, so when present it always sits at the bottom of the
            // column.
            if ((artifact.BonusManaRecoveryPercent != 0)) {
                TInterfaceBuilderImage builder1 = new TInterfaceBuilderImage ();
                builder1.Image = TConst.GetSingleton ().Image.Unit.ManaRecoveryIcon;
                builder1.Width=20;
                builder1.Height = 20;
                TInterfaceBuilderNotTranslatedText builder2 = new TInterfaceBuilderNotTranslatedText ();
                if (artifact.BonusManaRecoveryPercent > 0) {
                    builder2.Text = "+" + artifact.BonusManaRecoveryPercent.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                }else{
                    builder2.Text = artifact.BonusManaRecoveryPercent.ToString (System.Globalization.CultureInfo.InvariantCulture) + "%";
                }
                builder2.IsVerdana=true;

                TInterfaceBuilder builder=TInterfaceBuilderGrid.EncapsulateInAGridHorizontal(builder1,builder2);

                if (builderHp != null) {
                    builderHp = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderHp, builder);
                } else {
                    builderHp = builder;
                }
            }
            // Returns the bare column with no outer wrapper: a single builder when only one bonus
            // is non-zero, a nested vertical grid otherwise, or null.
            return builderHp;

        }

        /// <summary>
        /// Builds a vertical column for a weapon: a damage row always comes first, then critical,
        /// mesmerize, stun, root and kick rows in that order when their values are positive.
        /// isSmall picks the short labels, which are bare numbers, over the long ones that start
        /// with the effect name. The damage and random percentage come from the caller rather than
        /// from weapon, and only the damage row displays them. The method never returns null.
        /// </summary>
        public static TInterfaceBuilder WeaponFillDoc (TWeapon weapon, double damage, double damagePercentRandom, IGetI18NValue getI18NValue, bool isSmall, int echelon)
        {
            // The echelon scales the damage before anything else: 1 multiplies it by 1.5, 2
            // doubles it, and any other value leaves it unchanged. damage is a double, so
            // damage*3/2 keeps fractions: 10 becomes 15, and 7 becomes 10.5.
            if (echelon==1) {
                damage = (damage*3/2);
            }else if (echelon==2) {
                damage = (damage*2);
            }


            // The damage row uses DamageIcon by default. A non-null XPCategory supplies its own
            // icon instead, through its Icon method.
            int WeaponIcon = TConst.GetSingleton ().Image.Unit.DamageIcon;
            if (weapon.XPCategory != null) {
                WeaponIcon=weapon.XPCategory.Icon();
            }

            TInterfaceBuilder builderResult;
            TInterfaceBuilderImage builder1;
            TInterfaceBuilderNotTranslatedText builder2;

            // A non-zero random percentage shows a range around the scaled damage; zero shows a
            // single value.
            if (damagePercentRandom != 0) {
                builder1 = new TInterfaceBuilderImage ();
                builder1.Image = WeaponIcon;
                builder1.Width=20;
                builder1.Height = 20;
                // Delta is the random spread in absolute damage points, rounded with Math.Round's
                // default rule, which sends midpoints to the even neighbour. Example: damage 7.5
                // at 20 percent gives 1.5, which rounds to 2, and the (int) casts below truncate
                // 5.5 and 9.5, so the label shows "+5~9". A negative percentage makes Delta
                // negative, so the first bound becomes the larger one.
                int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                if (isSmall) {
                    // The format string is the lookup key, and the bounds are passed as extra
                    // arguments to GetI18NValue. The second constructor argument is true for every
                    // text built in this method.
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}~{1}", (int)(damage - Delta), (int)(damage + Delta)), true);
                }else{
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Damage +{0}~{1}", (int)(damage - Delta), (int)(damage + Delta)), true);
                }
            }else{
                builder1 = new TInterfaceBuilderImage ();
                builder1.Image = WeaponIcon;
                builder1.Width=20;
                builder1.Height = 20;
                int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                if (isSmall) {
                    // Here (int) truncates toward zero, so echelon 1 with damage 7 shows the 10.5
                    // as 10.
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}", (int)damage, (int)damage), true);
                }else{
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Damage +{0}", (int)damage, (int)damage), true);
                }
            }

            // The damage pair is the base row that every later row is stacked under.
            builderResult = TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2);

            // Only a strictly positive critical chance adds a row. "F0" shows the value with no
            // decimal places, and because no format provider is passed, this call uses the current
            // culture, unlike the invariant-culture formatting used elsewhere in the file.
            if (weapon.PercentCritical > 0) {

                builder1 = new TInterfaceBuilderImage ();
                builder1.Image = TConst.GetSingleton ().Image.Unit.CriticalDamageIcon;
                builder1.Width=20;
                builder1.Height = 20;

                if (isSmall) {
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "{0}%", weapon.PercentCritical.ToString ("F0")), true);
                }else{
                    builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Critical {0}%", weapon.PercentCritical.ToString ("F0")), true);
                }

                // Each extra row wraps everything built so far, so the column nests to the left:
                // ((damage, critical), mesmerize), and so on.
                builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderResult, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2));
            }

            // The row appears only when the minimum is positive; a zero minimum hides it even if a
            // maximum is set. Different bounds show a range, so 1 and 3 become "+1~3s", while
            // equal bounds show one duration without the plus sign.
            if (weapon.MesmerizeMinTime > 0) {
                if (weapon.MesmerizeMaxTime != weapon.MesmerizeMinTime) {
                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.MezIcon;
                    builder1.Width=20;
                    builder1.Height = 20;
                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}~{1}s", weapon.MesmerizeMinTime, weapon.MesmerizeMaxTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Mesmerize +{0}~{1}s", weapon.MesmerizeMinTime, weapon.MesmerizeMaxTime), true);
                    }
                }else{
                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.MezIcon;
                    builder1.Width=20;
                    builder1.Height = 20;
                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "{0}s", weapon.MesmerizeMinTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Mesmerize {0}s", weapon.MesmerizeMinTime), true);
                    }
                }
                builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderResult, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2));
            }
            // Stun follows the same shape as mesmerize: a positive minimum is required, a range is
            // shown only when the bounds differ, and the "s" suffix is used in both label sizes.
            if (weapon.StunMinTime > 0) {
                if (weapon.StunMaxTime != weapon.StunMinTime) {

                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.StunIcon;
                    builder1.Width=20;
                    builder1.Height = 20;

                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}~{1}s", weapon.StunMinTime, weapon.StunMaxTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Stun +{0}~{1}s", weapon.StunMinTime, weapon.StunMaxTime), true);
                     }
                }else{
                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.StunIcon;
                    builder1.Width=20;
                    builder1.Height = 20;
                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "{0}s", weapon.StunMinTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Stun {0}s", weapon.StunMinTime), true);
                    }
                }
                builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderResult, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2));
            }
            // Root repeats the duration pattern with its own icon and labels and lands under any
            // stun row.
            if (weapon.RootMinTime > 0) {
                if (weapon.RootMaxTime != weapon.RootMinTime) {

                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.RootIcon;
                    builder1.Width=20;
                    builder1.Height = 20;

                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}~{1}s", weapon.RootMinTime, weapon.RootMaxTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Root +{0}~{1}s", weapon.RootMinTime, weapon.RootMaxTime), true);
                     }
                }else{
                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.RootIcon;
                    builder1.Width=20;
                    builder1.Height = 20;
                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "{0}s", weapon.RootMinTime), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Root {0}s", weapon.RootMinTime), true);
                    }
                }
                builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderResult, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2));
            }
            // Kick values are distances, so no "s" suffix is added. With equal bounds, the short
            // label prints the raw number while the long label passes it through
            // THelperRootMez.KickToText, so the two sizes can show different text for the same
            // weapon.
            if (weapon.KickMinDistance > 0) {
                if (weapon.KickMaxDistance != weapon.KickMinDistance) {

                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.KickIcon;
                    builder1.Width=20;
                    builder1.Height = 20;

                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}~{1}", weapon.KickMinDistance, weapon.KickMaxDistance), true);
                    }else{
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Kick +{0}~{1}", weapon.KickMinDistance, weapon.KickMaxDistance), true);
                    }
                }else{
                    builder1 = new TInterfaceBuilderImage ();
                    builder1.Image = TConst.GetSingleton ().Image.Unit.KickIcon;
                    builder1.Width=20;
                    builder1.Height = 20;
                    int Delta = System.Convert.ToInt32 (Math.Round (damagePercentRandom * damage / 100));
                    if (isSmall) {
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "+{0}", weapon.KickMinDistance), true);
                    }else{
                        // The converted kick text is appended to "Kick " and used as the whole
                        // lookup key, the same way WeaponSplashGetDoc builds its range label.
                        builder2 = new TInterfaceBuilderNotTranslatedText (getI18NValue.GetI18NValue (true, "Kick " + THelperRootMez.KickToText (weapon.KickMinDistance)), true);
                    }
                }
                // Kick is the last possible row, so when present it is the bottom of the column.
                builderResult = TInterfaceBuilderGrid.EncapsulateInAGridVertical (builderResult, TInterfaceBuilderGrid.EncapsulateInAGridHorizontal (builder1, builder2));
            }


            // Always non-null, because the damage row is built unconditionally before any optional
            // row is stacked.
            return builderResult;

        }
    }
}
