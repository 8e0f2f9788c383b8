/*
 * Stickers are ground images with no gameplay effect. The template data holds an image id, used as
 * both appearance and icon, and a ZIndex layer. CreateUnitType turns it into TUnitTemplateSticker,
 * which is not selectable or shootable, has no ground collision, stays visible while neutral, and
 * picks its selection category from ZIndex.
 */
namespace UnitTemplate.UnitType
{
    using global::Common.CommandBase;
    using global::Common.Generic;
    using global::Common.Geom;
    using global::Common.Interface;
    using global::Common.Lib;
    using global::Common.ODX;
    using global::Common.Unit;
    using global::Common.World;

    using Message.Interface;
    using Message.Ressource;
    using Message.Unit;

    [ODXDoc(Name = "Sticker", Tip = "Image on ground, without any GamePlay impact.")]
    public class TUnitTemplateDataSticker : TUnitTemplateData
    {
        #region Fields

        [ODXConstraintIsImage(Tip = "Appearence.")]
        [ODX]
        public int Image;

        /// <summary>
        /// Editor bounds are 0 to 4 inclusive.
        /// </summary>
        [ODXConstraintIsIntBorne(Tip = "Sticker Level (0=Background, 1,2,3=Intermediate, 4=Foreground)", Min = 0, Max = 4)]
        [ODX]
        public int ZIndex;

        #endregion Fields

        #region Methods

        protected override TUnitType CreateUnitType(TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
        {
            // Each sticker unit type keeps this data, which its SelectionCategory reads for
            // ZIndex.
            return new TUnitTemplateSticker(this, dicoFXToTimeInterval);
        }

        public override int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader)
        {
            // The sticker image doubles as its icon, whatever the unit.
            return Image;
        }

        #endregion Methods
    }

    public class TUnitTemplateSticker : TGenericUnitTypeFromTemplate<TUnitTemplateDataSticker>
    {
        #region Methods

        public TUnitTemplateSticker()
            : base()
        {
        }

        public TUnitTemplateSticker(TUnitTemplateDataSticker data, TDictionary<int, TTimeInterval> dicoFXToTimeInterval)
            : base(data, dicoFXToTimeInterval)
        {
        }

        /// <summary>
        /// ZIndex 0 to 3 map to Sticker0 to Sticker3, and 4 or any value out of range falls back to
        /// Sticker4.
        /// </summary>
        public override EUnitTypeSelectionCategory SelectionCategory()
        {
            switch (UnitTemplateData.ZIndex)
            {
            case 0:
                return (EUnitTypeSelectionCategory.Sticker0);

            case 1:
                return (EUnitTypeSelectionCategory.Sticker1);

            case 2:
                return (EUnitTypeSelectionCategory.Sticker2);

            case 3:
                return (EUnitTypeSelectionCategory.Sticker3);

            default:
                return (EUnitTypeSelectionCategory.Sticker4);
            }
        }

        public override bool HasGroundCollision()
        {
            return false;
        }

        public override void Init(IRessourceLoader ressourceLoader)
        {
            IsSelectionable = false;
            IsShootable = false;
            // Unlike FOW and cadaver units, stickers stay visible when neutral.
            IsAlwaysVisibleIfNeutral = true;
        }

        /// <summary>
        /// Adds nothing on the master, so no brain is set here.
        /// </summary>
        public override void InitOnMaster()
        {
        }
        #endregion Methods
    }
}
