using Common.Avatar;
using Common.Base;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.Helper
{
    /// <summary>
    /// THelperAvatar: reads and writes the avatar properties of a unit (the "/Avatar/..." properties
    /// registered by the avatar unit type), and turns avatar XP into a level.
    /// </summary>
    public class THelperAvatar : THelperProperty
    {
        private static IGetArtifactById m_GetArtifactById;

        /// <summary>
        /// Artifact source given to Init; equipment bonuses look their artifacts up in it.
        /// </summary>
        public static IGetArtifactById GetArtifactById
        {
            get { return m_GetArtifactById; }
        }

        public static void Init(IGetArtifactById getArtifactById)
        {
            m_GetArtifactById = getArtifactById;
        }

        /// <summary>
        /// First avatar unit of the world, or null when none is on the map.
        /// </summary>
        public static TUnit FindAvatar_IFP(TWorld world)
        {
            foreach (TUnit unit in world.UnitList)
            {
                if (unit.UnitType.IsAvatar())
                {
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the avatar unit at position, copies the avatar's data into its properties, then
        /// starts it. The avatar id is set last, so that the equipment and caracteristics the
        /// server just gave are not sent back to it.
        /// </summary>
        public static TUnit SpawnAvatar(TWorld world, TVector2D position, TPeople people, TAvatar avatarOrNull, TUnitType unitType, bool isTest)
        {
            TUnit unit = unitType.CreateUnit(world, people, position, new TVector2D(1, 0), 1.0, -1);
            SetPropertyBoolValue(unit, m_StringIsTest, isTest);
            if (avatarOrNull != null)
            {
                SetPropertyObjectValue(unit, m_StringStaticInfo, avatarOrNull.AvatarStaticInfo);
                SetEquipment(unit, avatarOrNull.Equipment);
                SetCaracteristics(unit, avatarOrNull.Caracteristics);
                SetAvatarXP(unit, avatarOrNull.XP);
                SetPropertyIntValue(unit, m_StringIdAvatar, avatarOrNull.Id);
            }
            unit.Start();
            return unit;
        }

        public static int GetAvatarId(TUnit unit)
        {
            return GetPropertyIntValue(unit, m_StringIdAvatar);
        }

        public static bool IsTest(TUnit unit)
        {
            return GetPropertyBoolValue(unit, m_StringIsTest);
        }

        public static TAvatarStaticInfo GetAvatarStaticInfo(TUnit unit)
        {
            TPropertyType propertyType;
            return GetPropertyObjectValue<TAvatarStaticInfo>(unit, m_StringStaticInfo, out propertyType);
        }

        public static TEquipment GetEquipment(TUnit unit)
        {
            TPropertyType propertyType;
            return GetEquipment(unit, out propertyType);
        }

        public static TEquipment GetEquipment(TUnit unit, out TPropertyType propertyType)
        {
            return GetPropertyObjectValue<TEquipment>(unit, m_StringEquipment, out propertyType);
        }

        public static void SetEquipment(TUnit unit, TEquipment equipment)
        {
            SetPropertyObjectValue(unit, m_StringEquipment, equipment);
        }

        public static TCaracteristics GetCaracteristics(TUnit unit)
        {
            TPropertyType propertyType;
            return GetCaracteristics(unit, out propertyType);
        }

        public static TCaracteristics GetCaracteristics(TUnit unit, out TPropertyType propertyType)
        {
            return GetPropertyObjectValue<TCaracteristics>(unit, m_StringCaracteristics, out propertyType);
        }

        public static void SetCaracteristics(TUnit unit, TCaracteristics caracteristics)
        {
            SetPropertyObjectValue(unit, m_StringCaracteristics, caracteristics);
        }

        /// <summary>
        /// Adds one point of weapon XP on a clone of the caracteristics, so that setting the clone
        /// fires the property change.
        /// </summary>
        public static void IncWeaponXP(TUnit unit, TWeaponXPCategory weaponXPCategory)
        {
            TCaracteristics caracteristics = TODX.GetSingleton().Clone<TCaracteristics>(GetCaracteristics(unit));
            weaponXPCategory.IncXP(caracteristics);
            SetCaracteristics(unit, caracteristics);
        }

        public static TUnit GetLastTargettedUnit(TUnit unit)
        {
            return (FindProperty(unit, m_StringLastTargettedUnit) as TPropertyUnit).UnitValue;
        }

        public static int GetAvatarXP(TUnit unit)
        {
            return GetPropertyIntValue(unit, m_StringXP);
        }

        public static void SetAvatarXP(TUnit unit, int xp)
        {
            SetPropertyIntValue(unit, m_StringXP, xp);
        }

        public static int GetXP(TUnit unit)
        {
            return GetAvatarXP(unit);
        }

        public static int GetLevel(TUnit unit)
        {
            int level, xpInLevel, remainingXPToNextLevel;
            RecalculateLevel(GetXP(unit), out level, out xpInLevel, out remainingXPToNextLevel);
            return level;
        }

        /// <summary>
        /// Level reached with xp: an avatar starts at level 1 (TCaracteristics.LevelValuesAlreadyIncreased
        /// counts it, and a level-1 avatar has its first skill point) and gains a level at each step
        /// of the XP table of TCaracteristics: level 2 at 10 XP, level 3 at 22, level 4 at 36.
        /// xpInLevel is the XP earned since that level began and remainingXPToNextLevel the XP still
        /// needed for the next one. The server stand-in keeps its avatars' levels by this rule too.
        /// </summary>
        public static void RecalculateLevel(int xp, out int level, out int xpInLevel, out int remainingXPToNextLevel)
        {
            int step = m_LevelTable.GetLevel(xp);
            level = step + 1;
            xpInLevel = xp - m_LevelTable.GetXP(step);
            remainingXPToNextLevel = m_LevelTable.GetXP(step + 1) - xp;
        }

        static TCaracteristics m_LevelTable = new TCaracteristics();
        static TString m_StringEquipment = "/Avatar/Equipment";
        static TString m_StringCaracteristics = "/Avatar/Caracteristics";
        static TString m_StringIdAvatar = "/Avatar/IdAvatar";
        static TString m_StringIsTest = "/Avatar/IsTest";
        static TString m_StringXP = "/Avatar/XP";
        static TString m_StringStaticInfo = "/Avatar/StaticInfo";
        static TString m_StringLastTargettedUnit = "/Avatar/LastTargettedUnit";
    }
}
