using System;
using System.Linq;
using Common.ODX;
using Common.Avatar;
using Common.Geom;
using Common.Game;
using Common.World;
using Common.Generic;
using Common.CommandScript;
using Common.Unit;
using Message.Animation;
using Message.Avatar;

namespace Message.Interface
{
    /// <summary>
    /// Implementers must also satisfy the FX, unit type, resource and artifact lookups inherited
    /// here.
    /// </summary>
    public interface IRessourceLoader : IGetFXById, IGetUnitTypeById, IGetResourceById, IGetArtifactById
    {
        /// <summary>
        /// Lookup to retrieve scenario type
        /// </summary>
        TDictionary<Int32, TScenarioType> DicoIdToScenarioType { get; }

        /// <summary>
        /// Permet de déserializer une map à partir d'un id
        /// </summary>
        void RetrieveMap(Int32 idMapVer,
            out TVector2D size,
            out TSaveWorld savedWorld,
            out TScenarioType scenarioType,
            out TWorldCommand worldCommand,
            out TList<TGameSlot> gameSlotList);

        /// <summary>
        /// Keyed by animation version id, not animation id, matching how maps are retrieved by map
        /// version.
        /// </summary>
        TStructAnimationKey[] GetAnimation(Int32 idAnimationVer);

        /// <summary>
        /// Méthode permettant de vider le cache des infos détaillées d'une artifact
        /// </summary>
        void EmptyArtifactCache(Int32 idArtifact);
    }
}
