/*
 * Runs an interface builder once for a unit, then kills that unit, and can pause the game
 * meanwhile. The constructor creates the concrete builder and registers for OnUpdate. For
 * slave-only units asked to pause, it increments the static NbPauseAsked and sends a pause command
 * only when the count leaves zero. The first OnUpdate calls OnCreate, then AskKill_IFN drops the
 * builder. If the unit is alive, a slave-only unit lowers the count, resumes the game at zero and
 * is killed locally under the world writer lock. Any other unit is sent to the AI as a kill
 * request.
 */
using System;
using System.Collections.Generic;
using Client.View;
using Common.Interface;
using Common.Geom;
using Common.Unit;
using System.Runtime.CompilerServices;
using Common.Server;
using ConcreteInterfaceBuilder;
using TConcreteInterfaceBuilder = ConcreteInterfaceBuilder.TConcreteInterfaceBuilder;
using Common.CommandProtocol;
using Player;

namespace Canvas
{
	public class TLeefInterface: TLeefCommon, IOnUpdate
	{
		#region Constructor

		/// <summary>
		/// Shared by all instances: pause is sent when it goes from 0 to 1, and the resume command
		/// when it returns to 0.
		/// </summary>
		private static int NbPauseAsked = 0;
		public TLeefInterface(TMobile mobile, int zIndex, TInterfaceBuilder interfaceBuilder, TUnit originUnit, bool pause)
			: base(mobile, zIndex)
		{
			m_InterfaceBuilder = interfaceBuilder;

			m_OriginUnitRef = new TKillableRef<TUnit>();
			if(originUnit != null)
			{
				m_OriginUnitRef.Set(originUnit);
			}

			m_ConcreteInterfaceBuilder = m_InterfaceBuilder.CreateConcreteInterfaceBuilder<TConcreteInterfaceBuilder>();

			TScene.CurrentScene.OnUpdateList.Add_IFN(this);

			if (mobile.Unit.IsSlaveOnly && pause)
			{
				if (NbPauseAsked == 0)
				{
					mobile.Unit.UnitClientData.SendCommandServer(new TCommandServerSetGameSpeed(true));
				}
				NbPauseAsked++;
			}
		}
		#endregion

		#region Method

        public override void OnRemoveFromVisualTree()
        {
            base.OnRemoveFromVisualTree();
            TScene.CurrentScene.OnUpdateList.Remove(this);
        }

        public void OnUpdate()
		{
			// AskKill_IFN nulls the builder, so OnCreate runs only on the first update even though
			// the leaf stays on the update list.
			if (m_ConcreteInterfaceBuilder != null)
			{
				m_ConcreteInterfaceBuilder.OnCreate(Mobile.Unit, m_InterfaceBuilder);
			}

			AskKill_IFN(false);
		}

		private void AskKill_IFN(bool isNaturalDeath)
		{
			m_ConcreteInterfaceBuilder = null;

			// Once the unit is killed, later calls change neither the pause count nor the unit.
			if (Mobile.Unit.Killed == false)
			{
				if (Mobile.Unit.IsSlaveOnly == true)
				{
					NbPauseAsked--;
					if (NbPauseAsked == 0)
					{
						Mobile.Unit.UnitClientData.SendCommandServer(new TCommandServerSetGameSpeed(false));
					}

					TUnit unit = Mobile.Unit;
					if (isNaturalDeath == true)
					{
						// The local unit is captured so the delegate runs the kill on the same
						// unit under the world's writer lock.
						Mobile.Unit.World.ExecuteWithinWriterLock(delegate()
						{
							unit.KillNaturalDeath(null);
						});
					}
					else
					{
						Mobile.Unit.World.ExecuteWithinWriterLock(unit.Kill);
					}
				}
				else
				{
					// A non-slave unit is not killed here; a kill request carrying its id and the
					// natural-death flag goes to the AI.
					TCommandKillUnit killUnit = new TCommandKillUnit();
					killUnit.UnitId = Mobile.Unit.Id;
					killUnit.IsNaturalDeath = isNaturalDeath;
					Mobile.Unit.UnitClientData.SendAIRequest(killUnit);
				}
			}
		}

		override public void VirtualRecalcBoundingBox()
		{
			// The box spans the whole world from the origin.
			m_BoundingBox = new TBoundingBox2D(TVector2D.Zero, Mobile.World.Size);
		}

		override public Boolean IsVisibleForPlayer()
		{
			return true;
		}

		override public bool IsVolatile
		{
			get
			{
				return false;
			}
		}


		public override void Project(TMatrix2D projectionMatrix, TMatrix2D_F projectionMatrixF)
		{
		}

		public override void Render()
		{
		}
		#endregion

		#region Members
		private TInterfaceBuilder m_InterfaceBuilder;
		private TConcreteInterfaceBuilder m_ConcreteInterfaceBuilder;
		private TKillableRef<TUnit> m_OriginUnitRef;
		#endregion
	}
}
