/*
 * Abstract layer for usable artifacts that need a target. It keeps the button behaviour but
 * reports isDirectExecution false, still with no in-hand requirement.
 */
using Common.Avatar;
using Common.Interface;
using Common.Unit;
using Common.World;
using Message.Ressource;
using Common.ODX;

namespace UnitTemplate.ArtifactType
	{
	public abstract class TArtifactWithButtonAndTarget : TArtifactWithButton
		{
		public TArtifactWithButtonAndTarget()
			{
			}

		public override bool IsActivable(out bool isDirectExecution, out bool onlyWhenHandledInHand)
			{
			isDirectExecution=false;
			onlyWhenHandledInHand=false;
			return true;
			}
		}
	}
