/*
 * Abstract base for unit types driven by template data. It reads speed, furtivity radius, vision
 * radius and the light flag from that data, lowering furtivity with charm values and capping
 * vision by world darkness plus light charms. Protected helpers create states and property types,
 * register them in the ODX database and append them to StateList or PropertyList in call order.
 * The public getters then fetch property types by that position. IsDamageDone turns an agility
 * difference into a hit chance kept within 30–90% and compares it with a dice value.
 */
using Common.Avatar;
using Common.Generic;
using Common.Localization;
using Common.ODX;
using Common.Unit;
using UnitTemplate.Common;

namespace UnitTemplate.UnitType
{
    public abstract class TCommonUnitTypeFromTemplate2 : Message.Unit.TCommonUnitTypeFromTemplate
    {
        public TCommonUnitTypeFromTemplate2()
        {
        }

        override public double RetrieveSpeed(TUnit unit)
        {
            Message.Unit.TUnitTemplateData data = GetUnitTemplateData();
            return data.GetSpeed(unit);
        }

        override public double RetrieveFurtivityRadiusOrBigNumber(TUnit unit)
        {
            Message.Unit.TUnitTemplateData data = GetUnitTemplateData();
            double furtivityTemplate = data.GetFurtivityRadius();

            /*ajout des bonus potion d'invisibilité */
            double furtivityCharm = TCharmTypeFurtivity.GetCharmFurtivityRadiusOrBigNumber(unit);
            // The smaller radius wins. For example, template 10 and charm 4 give 4, while template
            // 10 and charm 20 keep 10.
            if (furtivityCharm < furtivityTemplate)
                furtivityTemplate = furtivityCharm;
            return furtivityTemplate;
        }

        /// <summary>
        /// Retourne le rayon de vision
        /// Si isStopByObstacles==false, la vision peut traverser les obstacles
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="isStopByObstacles"></param>
        /// <returns></returns>
        override public double RetrieveVisionRadius(TUnit unit, out bool isStopByObstacles)
        {
            Message.Unit.TUnitTemplateData data = GetUnitTemplateData();
            double radius = data.GetVisionRadius();
            // Darkness matters only when its level is above zero. The radius is capped at darkness
            // plus light bonus, and the floor of 2 applies only when the cap is applied. For
            // example, template 12, darkness 3 and light 1 give 4. Darkness 0.5 with no light
            // gives 0.5, which is raised to 2. A template radius of 1.5 is kept as is.
            if (unit.World.WorldData.DarknessLevel > 0)
            {
                /*ajout des bonus potion de lumière (pas les torches) */
                double lightBonus = TCharmTypeLight.GetCharmLightBonus(unit);
                if (radius > (unit.World.WorldData.DarknessLevel + lightBonus))
                {
                    radius = (unit.World.WorldData.DarknessLevel + lightBonus);
                    if (radius < 2)
                        radius = 2;
                }
            }
            // This implementation always reports vision as stopped by obstacles.
            isStopByObstacles = true;
            return radius;
        }

        override public bool IsLightUnit()
        {
            return GetUnitTemplateData().IsALightUnit();
        }

        /// <summary>
        /// Unlike the property helpers, this always creates a new state and never reuses an
        /// existing database object. The list is created lazily on first use.
        /// </summary>
        protected TStateType AddState(TODX odx, string localizedName, string mnemonic, string dbName, bool randomNeeded)
        {
            if (StateList == null)
                StateList = new TList<TStateType>();
            TStateType created = new TStateType();
            created.Name = new TLocalizedString() { Key = localizedName };
            created.Mnemonic = mnemonic;
            created.RandomNeeded = randomNeeded;
            odx.ODXDatabase.AddObject(dbName, created);
            StateList.Add(created);
            return created;
        }

        /// <summary>
        /// If dbName already exists, the stored object is reused and isEditable and nameInEditor
        /// are ignored. If that object is not a TPropertyTypeInt, the as-cast yields null, and null
        /// is what gets appended and returned. Every call appends, so a property's index equals its
        /// call order.
        /// </summary>
        protected TPropertyTypeInt AddOrReUsePropertyInt(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeInt propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeInt;
            else
            {
                propertyType = new TPropertyTypeInt();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule as the int variant, for double properties.
        /// </summary>
        protected TPropertyTypeDouble AddOrReUsePropertyDouble(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeDouble propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeDouble;
            else
            {
                propertyType = new TPropertyTypeDouble();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same rule as the other helpers. manageVersion is applied only when a new property type
        /// is created.
        /// </summary>
        protected TPropertyTypeIntList AddOrReUsePropertyIntList(TODX odx, string dbName, bool isEditable, string nameInEditor, bool manageVersion)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeIntList propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeIntList;
            else
            {
                propertyType = new TPropertyTypeIntList();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                propertyType.ManageVersion = manageVersion;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule, for unit-list properties.
        /// </summary>
        protected TPropertyTypeUnitList AddOrReUsePropertyUnitList(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeUnitList propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeUnitList;
            else
            {
                propertyType = new TPropertyTypeUnitList();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule, for single-unit properties.
        /// </summary>
        protected TPropertyTypeUnit AddOrReUsePropertyUnit(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeUnit propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeUnit;
            else
            {
                propertyType = new TPropertyTypeUnit();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule, for string properties.
        /// </summary>
        protected TPropertyTypeString AddOrReUsePropertyString(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeString propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeString;
            else
            {
                propertyType = new TPropertyTypeString();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule, for bool properties.
        /// </summary>
        protected TPropertyTypeBool AddOrReUsePropertyBool(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeBool propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeBool;
            else
            {
                propertyType = new TPropertyTypeBool();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// Same reuse-or-create rule, for 2D-vector properties.
        /// </summary>
        protected TPropertyTypeVector2D AddOrReUsePropertyVector2D(TODX odx, string dbName, bool isEditable, string nameInEditor)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeVector2D propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeVector2D;
            else
            {
                propertyType = new TPropertyTypeVector2D();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// objectType is recorded only when a new property type is created. A reused one keeps its
        /// own type.
        /// </summary>
        protected TPropertyTypeObject AddOrReUsePropertyObject(TODX odx, string dbName, bool isEditable, string nameInEditor, System.Type objectType)
        {
            if (PropertyList == null)
                PropertyList = new TList<TPropertyType>();
            TPropertyTypeObject propertyType;
            if (odx.ODXDatabase.HasObject(dbName))
                propertyType = odx.ODXDatabase.GetObject(dbName) as TPropertyTypeObject;
            else
            {
                propertyType = new TPropertyTypeObject();
                propertyType.IsEditable = isEditable;
                propertyType.NameInEditor = nameInEditor;
                propertyType.ObjectType = objectType;
                odx.ODXDatabase.AddObject(dbName, propertyType);
            }
            PropertyList.Add(propertyType);
            return propertyType;
        }

        /// <summary>
        /// The indice is the position in PropertyList, which follows the order of the AddOrReUse
        /// calls. An entry of another type returns null.
        /// </summary>
        public TPropertyTypeUnit GetPropertyUnit(int indice)
        {
            return PropertyList[indice] as TPropertyTypeUnit;
        }

        public TPropertyTypeUnitList GetPropertyUnitList(int indice)
        {
            return PropertyList[indice] as TPropertyTypeUnitList;
        }

        public TPropertyTypeIntList GetPropertyIntList(int indice)
        {
            return PropertyList[indice] as TPropertyTypeIntList;
        }

        /// <summary>
        /// Same positional lookup, returning null when the entry is not an int property type.
        /// </summary>
        public TPropertyTypeInt GetPropertyInt(int indice)
        {
            return PropertyList[indice] as TPropertyTypeInt;
        }

        public TPropertyTypeDouble GetPropertyDouble(int indice)
        {
            return PropertyList[indice] as TPropertyTypeDouble;
        }

        public TPropertyTypeVector2D GetPropertyVector2D(int indice)
        {
            return PropertyList[indice] as TPropertyTypeVector2D;
        }

        public TPropertyTypeString GetPropertyString(int indice)
        {
            return PropertyList[indice] as TPropertyTypeString;
        }

        public TPropertyTypeBool GetPropertyBool(int indice)
        {
            return PropertyList[indice] as TPropertyTypeBool;
        }

        public TPropertyTypeObject GetPropertyObject(int indice)
        {
            return PropertyList[indice] as TPropertyTypeObject;
        }

        /// <summary>
        /// The chance is BASE_INJURE_PERCENT + BONUS_INJURE_PERCENT × (shooter − target) agility,
        /// clamped to 30..90. A negative shooter agility makes the difference 0, which leaves just
        /// the base. A damage hit happens when the 0..99 dice is below the chance: with 45%, dice
        /// 44 hits and dice 45 fails.
        /// </summary>
        public bool IsDamageDone(int shooterAgilityOrMinusOne, int randomIntBetweenZeroAnd99, int targetAgility, global::Common.Interface.ILog loggerOrNull)
        {
            int plusCurentAgility = 0;
            if (shooterAgilityOrMinusOne >= 0)
                plusCurentAgility = shooterAgilityOrMinusOne - targetAgility;
            int percentInjure = TCaracteristics.BASE_INJURE_PERCENT + TCaracteristics.BONUS_INJURE_PERCENT * plusCurentAgility;
            if (percentInjure > 90)
                percentInjure = 90;
            if (percentInjure < 30)
                percentInjure = 30;

            bool injured = (randomIntBetweenZeroAnd99 < percentInjure);
            // Logging is optional. The two messages differ only in the final Injured/Failed word.
            if (loggerOrNull != null)
            {
                if (injured)
                    loggerOrNull.Log(0, () => ("Agility " + shooterAgilityOrMinusOne + " vs " + targetAgility + " => " + percentInjure + "%, Dice = " + randomIntBetweenZeroAnd99 + " => Injured"));
                else
                    loggerOrNull.Log(0, () => ("Agility " + shooterAgilityOrMinusOne + " vs " + targetAgility + " => " + percentInjure + "%, Dice = " + randomIntBetweenZeroAnd99 + " => Failed"));
            }
            return (injured);
        }
    }



}
