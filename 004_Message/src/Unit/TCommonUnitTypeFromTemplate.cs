/*
 * Base for unit types built from template data. TUnitTemplateData.GetOrCreateUnitType creates one,
 * calls Init with a resource loader, and calls InitOnMaster only on the master before storing it.
 * The graphic descriptor is set separately.
 */
using Common.CommandBase;
using Common.Generic;
using Common.Geom;
using Common.ODX;
using Common.Protocol;
using Common.Unit;
using Common.World;
using Message.Ressource;


namespace Message.Unit {
	/// <summary>
	/// Common unit type from template.
	/// </summary>
	public abstract class TCommonUnitTypeFromTemplate : TUnitType {

		/// <summary>
		/// Stays null until InitGraphicDescriptor is called.
		/// </summary>
		private TSuper m_GraphicDescriptor = null;

		public abstract TUnitTemplateData GetUnitTemplateData( );

		public TSuper GraphicDescriptor{
			get { return m_GraphicDescriptor; }
		}


		public void InitGraphicDescriptor(TSuper graphicDescriptor ){
			m_GraphicDescriptor = graphicDescriptor;
		}


		//virtual
		public virtual void Init( Message.Interface.IRessourceLoader ressourceLoader ) {}

		//virtual
		public virtual void InitOnMaster(){}

		/// <summary>
		/// Fails with a message when the unit's type is always neutral but its people is not. The
		/// base version leaves the unit unchanged.
		/// </summary>
		public virtual bool CheckAndCorrectBeforeSaveInEditor(TUnit unit , out string error) {
			if (unit.UnitType.IsAlwaysNeutral() && !unit.People.IsNeutral()) {
				error =unit.Log () + " must be Neutral";
				return false;
			}
			error = null;
			return true;			
		}

		public abstract bool HasGroundCollision();
	}
}
