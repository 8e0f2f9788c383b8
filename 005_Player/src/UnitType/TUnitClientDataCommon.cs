using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Client.CommandRendering;
using Client.View;

namespace Player.UnitType
{
    /// <summary>
    /// Gère les informations de l'unité à l'affichage
    /// </summary>
    public class TUnitClientDataCommon : TUnitClientData
    {
        IGetFXById m_GetFXById;
        TVector2D m_DefaultSize;
        // Constructeur obligatoire utilisé par TSerializable.Create_IFP
        public TUnitClientDataCommon(TUnit unit, ISendAIRequest sendAIRequest, bool isMovingUnit, bool isScanningUnit, bool isScannableUnit, IGetFXById getFXById)
            : base(unit, sendAIRequest, isMovingUnit, isScanningUnit, isScannableUnit)
        {
            // Problème de serveur renvoyant des unités sans typeOrNull            
            if (Helper.THelperUnitType.GetUnitTemplateDataOrNull(Unit.UnitType) != null)
            {
                // The template size is read once here and does not follow later changes to the
                // unit type.
                m_DefaultSize = Helper.THelperUnitType.GetUnitTemplateDataOrNull(Unit.UnitType).DefaultSize;
            }
            else
            {
                // Par défaut si le unitType n'est pas chargé, remplacé dynamiquement par la suite
                m_DefaultSize = new TVector2D(1, 1);
            }
            m_GetFXById = getFXById;
        }

        protected override TVector2D DefaultSize
        {
            get { return m_DefaultSize; }
        }
        protected override void OnKilled()
        {
            base.OnKilled();
            // Quand le serveur simule une unité, il peut tuer des unités en mode logiciel avec natureDeath = 0 pour éviter d'envoyer l'information au client
            // Dans ce cas aucun FX de mort et d'aura de vision n'est à afficher.
            if (Unit.IsNaturalDeath && Unit.UnitType.SelectionCategory() !=EUnitTypeSelectionCategory.Polygon)
            {
                int idFXDeath = Helper.THelperUnitType.GetGraphicDescriptorNotNull(Unit.UnitType).GetDeathFX();
                if (idFXDeath > 0)
                {
                    TVector2D position = Unit.Position2D;
                    TVector2D orientation = Unit.Orientation2D;
                    double scale = Unit.Scale;
                    // Joue instanatément la mort si l'état est horsjeu t (comprend le cas des bâtiments)
                    TCommand command = m_GetFXById.GetFX(idFXDeath);
                    TCommandOnSubMobile commandOnSubMobile = new TCommandOnSubMobile();
                    if (Unit.World.IsArcadeMode)
                    {
                        // Délai de 0.5 secondes pour laisser le temps aux explosions de se produire                    
                        TCommandParallel commandParallel = new TCommandParallel(command, new TCommandWait(30));
                        commandOnSubMobile.Command = commandParallel;
                    }
                    else
                    {
                        commandOnSubMobile.Command = command;
                    }
                    Unit.World.WorldClientData.PlayFX_IFP(commandOnSubMobile, position, orientation, scale, m_DefaultSize, Unit.People, true);
                }
                // Reveals fog of war around the dead unit's position for its people.
                Common.Helper.THelperFOW.CreateFOWUnitOnClient(Unit.World, Unit.People, Unit.Position2D, 5, 2);
            }
        }
        public override void SetFreeValue(TSuper freeValue)
        {
            base.SetFreeValue(freeValue);
            TGraphicDescriptor graphicDescriptor = Helper.THelperUnitType.GetGraphicDescriptorNotNull(Unit.UnitType);
            if (graphicDescriptor != null)
            {
                graphicDescriptor.SetFreeValue(Unit, freeValue);
            }
        }
        public override void OnNewOrder(TOrder order)
        {
            base.OnNewOrder(order);
            TGraphicDescriptor graphicDescriptor = Helper.THelperUnitType.GetGraphicDescriptorNotNull(Unit.UnitType);
            if (graphicDescriptor != null)
            {
                graphicDescriptor.OnNewOrder(Unit, order);
            }
        }
        public override Common.CommandBase.TRuntimeCmd PlayFXOnUnit_IFP(int idFXVer)
        {
            TCommand command = m_GetFXById.GetFX(idFXVer);
            return PlayFXOnUnit_IFP(command);
        }
        public override Common.CommandBase.TRuntimeCmd PlayFXOnUnit_IFP(TCommand command)
        {
            TCommandOnSubMobile commandOnSubMobile = new TCommandOnSubMobile();
            commandOnSubMobile.Command = command;
            return CommandManagerGlobal.LaunchCommand(commandOnSubMobile, MobileUnit(Unit.World.WorldClientData.ViewAsSuper));
        }

        protected override int ZIndex
        {
            get
            {
                return THelperLeef.ZIndex(TLeefZIndex.SelectionUnit);
            }
        }
    }
}
