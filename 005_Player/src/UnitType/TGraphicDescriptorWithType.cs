/*
 * Maps a unit type to its visual effects and minimap colour. Init stores the unit type, and AddFX
 * registers for each state either a fixed command or a GetCommand factory. GetFX resolves a state
 * by checking the fixed commands first and only then calling the factory with the unit. The other
 * virtual members default to doing nothing, returning zero or returning transparent black, so
 * subclasses override only what they need. The generic subclass exposes the unit type's template
 * data already cast to T.
 */
using Client.Loader;
using Client.View;
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.Lib;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message.Ressource;
using Message.Unit;
using Player.Helper;

namespace Player.UnitType
{
    public class TGraphicDescriptor : TSuper, IGetFX
    {
        TUnitType m_UnitType;
        /// <summary>
        /// Created on the first AddFX call, so it stays null for descriptors that register no fixed
        /// commands.
        /// </summary>
        TDictionary<TStateType, TCommand> m_DicoStateToFX;
        TDictionary<TStateType, GetCommand> m_DicoStateToGetCommand;
        protected TUnitType UnitType
        {
            get
            {
                return m_UnitType;
            }
        }

        // Constructeur
        public TGraphicDescriptor()
        {
        }

        virtual public void Init(TUnitType unitType)
        {
            m_UnitType = unitType;
        }

        protected virtual void AddFX(TStateType stateType, TCommand command)
        {
            if (m_DicoStateToFX == null)
            {
                m_DicoStateToFX = new TDictionary<TStateType, TCommand>();
            }
            // The indexer overwrites, so registering the same state twice keeps the last command.
            m_DicoStateToFX[stateType] = command;
        }
        protected virtual void AddFX(TStateType stateType, GetCommand getCommand)
        {
            if (m_DicoStateToGetCommand == null)
            {
                m_DicoStateToGetCommand = new TDictionary<TStateType, GetCommand>();
            }
            m_DicoStateToGetCommand[stateType] = getCommand;
        }
        virtual public TCommand GetFX(TUnit unit, TStateType stateType)
        {
            // A fixed command registered for a state takes precedence over a factory registered
            // for that same state.
            if (m_DicoStateToFX != null && m_DicoStateToFX.ContainsKey(stateType))
            {
                return m_DicoStateToFX[stateType];
            }
            else
            {
                // The factory receives the unit, so the command it returns can depend on that
                // unit's data.
                return m_DicoStateToGetCommand[stateType](unit);
            }
        }
        virtual public TList<TMobile> CreateMobileListForSelection(TUnit unit, bool isEditMode, TView view)
        {
            return new TList<TMobile>();
        }
        /// <summary>
        /// Properly attack the unit to the mobile
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="isEditMode">if true this mobile is for editor, no command should be launched</param>
        /// <param name="view"></param>
        public virtual void CreateMobileListForMap(TUnit unit, bool isEditMode, TView view)
        {
        }
        /// <summary>
        /// Si 32 etats transitions sont définis couleurs pickées sur l'image détaillée
        /// </summary>
        /// <returns></returns>
        virtual public TColor GetColorForMinimap(TUnit unit, out TMinimapDescriptor minimapDescriptor)
        {
            // With no override there is no minimap descriptor, and alpha 0 makes the colour fully
            // transparent.
            minimapDescriptor = null;
            return new TColor(0, 0, 0, 0);
        }
        virtual public int GetDeathFX()
        {
            // TUnitClientDataCommon plays a death effect only when this id is greater than 0, so 0
            // means none.
            return 0;
        }

        /// <summary>
        /// Called by TUnitClientDataCommon.SetFreeValue after its base handling.
        /// </summary>
        virtual public void SetFreeValue(TUnit unit, TSuper freeValue)
        {
        }

        /// <summary>
        /// Called by TUnitClientDataCommon.OnNewOrder after its base handling.
        /// </summary>
        virtual public void OnNewOrder(TUnit unit, TOrder order)
        {
        }

        public TColor GetColorFromImage(int idImageVer, IRessourceLoaderClient ressourceLoaderClient)
        {
            TImageCacheElement imageCacheElement = ressourceLoaderClient.GetImageDetail_IFP(idImageVer, null);
            return new TColor(imageCacheElement.A, imageCacheElement.R, imageCacheElement.G, imageCacheElement.B);
        }
        public TColor GetColorFromFX(int idFXVer, IRessourceLoaderClient ressourceLoaderClient)
        {            
            // Requires UnitType to be a TCommonUnitTypeFromTemplate, whose template data maps an
            // effect version id to an image version id.
            int idImage = (UnitType as Message.Unit.TCommonUnitTypeFromTemplate).GetUnitTemplateData().GetImageVerFromFX(idFXVer, ressourceLoaderClient);
            if (idImage > 0)
            {
                return GetColorFromImage(idImage, ressourceLoaderClient);
            }
            else
            {
                // An image id of 0 or less gives transparent black, the same as
                // GetColorForMinimap's default.
                return new TColor(0, 0, 0, 0);
            }
        }
    }

    /// <typeparam name="T">TUnitTemplateDataFixeLength ou TUnitTemplateDataVarLength. Si le second on peut acceder aux propriétés en lecture seulement : TArrayList UnitProperties </typeparam>
    public class TGraphicDescriptorWithType<T> : TGraphicDescriptor where T : TUnitTemplateData
    {
        public T UnitTemplateData
        {
            get
            {
                // Because of the as cast, this is null when the template data is not of type T.
                return (UnitType as TCommonUnitTypeFromTemplate).GetUnitTemplateData() as T;
            }
        }
        // Constructeur
        public TGraphicDescriptorWithType()
        {

        }
    }

    public delegate TCommand GetCommand(TUnit unit);
}
