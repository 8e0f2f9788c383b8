/*
 * Abstract base for artifacts held in a hand. It allows both hands and forbids head and trunk. The
 * other slot answers are left to subclasses, which may override these answers too.
 */
using Common.Avatar;
using Common.Interface;
using Common.Unit;
using Common.World;
using Message.Ressource;
using Common.ODX;

namespace UnitTemplate.ArtifactType
	{
	[ODXDoc(Name="Handed",Tip="Artifact handled in hand.")]
	public abstract class TArtifactHanded : TArtifact
		{
		public TArtifactHanded() {}

 		public override bool CanBeInRightHand() { return true; }
		public override bool CanBeInLeftHand()	{ return true; }
 		public override bool CanBeOnHead()      { return false; }
 		public override bool CanBeOnTrunk()     { return false; }
		}
	}
