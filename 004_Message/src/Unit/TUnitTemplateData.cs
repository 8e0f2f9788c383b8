/*
 * Abstract template data from which a unit type is built and cached in the ODX database under the
 * key "/UTV/" plus the version id. GetOrCreateUnitType returns the cached object, or has the
 * subclass create, initialize and store one. Dependency lists and constraint checks come from the
 * ODX type data of the runtime type, and the virtual getters supply defaults.
 */
using Common.CommandBase;
using Common.Geom;
using Common.ODX;
using Common.Unit;
using Common.World;
using Common.Localization;
using Message.FX;
using Message.Animation;
using Message.Interface;
using Message.Ressource;
using Common.Base;
using Common.Generic;

namespace Message.Unit {
	public abstract class TUnitTemplateData : TSuper {

		[ODXConstraintIsIntPositiveOrZero (IsNotEditable = true)]
		[ODXAttribute]
		public int IdUnitTypeVer;
		
		[ODXAttribute()]
		[ODXConstraintIsVector2DBorne( MinX=0.2, MinY=0.2, MaxX = 15, MaxY = 15, Tip = "Default size of Unit.\nIndicative values:\n- Human: 1:1\n- Vehicle: 1:1~3:3\n")]
		public TVector2D DefaultSize;

		/// <summary>
		/// Looks up an already stored unit type; for example, idVer 42 reads the key "/UTV/42". It
		/// gives null when nothing is stored there or the stored object is not a TUnitType.
		/// </summary>
		public static TUnitType GetUnitTypeFromIdVer(int idVer) {
			string rootDatabaseName = "/UTV/" + idVer;
			object obj = TODX.GetSingleton().ODXDatabase.GetObject_IFP( rootDatabaseName );
			TUnitType res = obj as TUnitType;
			return res;
		}

		
		public virtual string RootDatabaseName { get { return "/UTV/" + IdUnitTypeVer;} }

		/// <summary>
		/// On a cache hit the stored object is returned without any initialization. Otherwise
		/// CreateUnitType must return a TCommonUnitTypeFromTemplate, because the as-cast result is
		/// used without a null check. Init runs before InitOnMaster, and both run before AddObject,
		/// so a stored type is already initialized.
		/// </summary>
		public TUnitType GetOrCreateUnitType( IRessourceLoader ressourceLoader , bool isMaster, bool isOnClient, TDictionary< int, TTimeInterval > dicoFXToTimeInterval, int idAbsolute, int idVer) {
			string rootDatabaseName = RootDatabaseName;
			object obj = TODX.GetSingleton().ODXDatabase.GetObject_IFP( rootDatabaseName );
			if (obj != null) {
				return obj as TUnitType;
			}
			TUnitType unitType = CreateUnitType( dicoFXToTimeInterval );
			unitType.IdAbsolute = idAbsolute;
			unitType.IdVer = idVer;

			TCommonUnitTypeFromTemplate commonUnitTypeFromTemplate = unitType as TCommonUnitTypeFromTemplate;
			commonUnitTypeFromTemplate.Init( ressourceLoader );
			if (isMaster) {
				commonUnitTypeFromTemplate.InitOnMaster();
			}

			unitType.Name = new TLocalizedString( rootDatabaseName );
			TODX.GetSingleton().ODXDatabase.AddObject( rootDatabaseName, unitType );

			return unitType;
		}

		public void GetDependencies( out TList<int> unitTypeVerIdList, out TList<int> fxVerIdList, out TList<int> imageVerIdList, out TList<int> soundVerIdList, out TList<int> artifactIdList ) {
			TList<int> artifactVerIdList, animationVerIdList;
			TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData( this.GetType() );
			// The ODX type data yields seven lists, and the first and fourth are dropped here.
			odxTypeData.GetDependencies( this, out artifactVerIdList, out unitTypeVerIdList, out fxVerIdList, out animationVerIdList, out imageVerIdList, out soundVerIdList, out artifactIdList );
		}
		
		/// <summary>
		/// Picks an image for an FX from the first key of its first animation dependency, then its
		/// first image dependency, then TImageConst.Transparent. With no animation and image
		/// dependencies [7, 9], the result is 7. A loaded animation must have at least one key.
		/// </summary>
		public int GetImageVerFromFX( int idFXVer, IRessourceLoader ressourceLoader) {
			TCommand fx = ressourceLoader.GetFX( idFXVer );
			TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData( fx.GetType() );
			TList<int> artifactIdList, unitTypeVerIdList, fxVerIdList, animationVerIdList, imageVerIdList, soundIdVerList, artifactVerIdList;
			odxTypeData.GetDependencies( fx, out artifactIdList, out unitTypeVerIdList, out fxVerIdList, out animationVerIdList, out imageVerIdList, out soundIdVerList, out artifactVerIdList );
			if (animationVerIdList.Count > 0) {
				TStructAnimationKey[] dependingAnimation = ressourceLoader.GetAnimation( animationVerIdList[0] );
				return dependingAnimation[0].IdVer;
			} else if (imageVerIdList.Count > 0) {
				return imageVerIdList[0];
			} else {
				return TImageConst.Transparent;
			}
		}

		protected abstract TUnitType CreateUnitType( TDictionary< int, TTimeInterval > dicoFXToTimeInterval );

		/// <summary>
		/// Runs the ODX constraints declared on this type's fields, such as the DefaultSize bounds.
		/// </summary>
		public virtual bool IsOk( out string error, IGetFXById getFXByIdOrNull, IGetResourceById getResourceByIdOrNull ) {
			TODXTypeData odxTypeData = TODX.GetSingleton().GetTypeData( this.GetType() );
			bool ok = odxTypeData.CheckConstraintIsOk( this, getFXByIdOrNull, getResourceByIdOrNull, null, out error );
			return ok ;
		}

		public abstract int GetIconImageVer(TUnit unitOrNull, IRessourceLoader ressourceLoader);

		public virtual double GetSpeed(TUnit unit) { return 0; }

		public virtual double GetVisionRadius() { return 0; }
		public virtual double GetFurtivityRadius() { return 100000; }

		public virtual bool IsALightUnit(){ return false;}

		public virtual int GetDeathFX() { return TFXConst.DoNothing; }
	}
}
