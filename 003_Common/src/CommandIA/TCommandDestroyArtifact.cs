/*
 * Removes one instance of an artifact from an avatar's equipment when the command runs, and does
 * nothing if the avatar reference no longer yields a unit. The helper returns a new equipment
 * object without that artifact, and SetEquipment stores it back on the avatar.
 */
using Common.World;
using Common.Avatar;
using Common.Unit;
using Common.Helper;
using Common.RealTime;

namespace Common.CommandIA
{
    public class TCommandDestroyArtifact : Common.CommandBase.TCommandAtomic
    {
        TKillableRef<TUnit> m_AvatarUnitRef;
        TArtifact m_Artifact;

        public TCommandDestroyArtifact(TUnit avatarUnit, TArtifact artifact)
        {
            m_AvatarUnitRef = new TKillableRef<TUnit>();
            m_AvatarUnitRef.Set(avatarUnit);
            m_Artifact = artifact;
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (m_AvatarUnitRef.Get() != null)
            {
                TEquipment equipment = THelperAvatar.GetEquipment(m_AvatarUnitRef.Get());
                // on supprime 1 artefact par 1.
                TEquipment equipmentCloned = equipment.CloneAndRemoveArtifact_NotPrecise(m_Artifact.Id,1);
                THelperAvatar.SetEquipment(m_AvatarUnitRef.Get(), equipmentCloned);
            }
        }
    }
}
