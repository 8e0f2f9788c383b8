/*
 * Carries a builder unit id, an order id and a local-variable id for one unit. Execution reads an
 * order from local variables when a local-variable id is given, and otherwise walks the builder
 * unit's order list.
 */
using Common.ODX;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetBuilderOrder: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int BuilderUnitId;
		[Common.ODX.ODX] public int BuilderOrderId;
		[Common.ODX.ODX] public int BuilderOrderRefLocalVariableId;

    	////////
		public TCommandSetBuilderOrder(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				
				// If there is a OrderRefLocalVariableId, we already have the BuilderOrder, else we search it in the OrderList
				if (BuilderOrderRefLocalVariableId != 0) {
					// The order stored under the nonzero local-variable id is fetched, and if one
					// is found the method returns at once.
					TOrder builderOrderFound = contextGetter.LocalVariable.GetOrder(BuilderOrderRefLocalVariableId);
					if (builderOrderFound != null) {
						return;
					}
				} else {
					// ContainsKey keeps the indexer from throwing on an unknown builder id, and
					// the null check covers a unit that has no order list.
					if (contextGetter.World.UnitDico.ContainsKey(BuilderUnitId) && contextGetter.World.UnitDico[BuilderUnitId].OrderListOrNull != null) {
						foreach (TOrder search in contextGetter.World.UnitDico[BuilderUnitId].OrderListOrNull) {
							int idOrder = (search as TOrder).Id;
						}
					}
				}
			}
		}
	}
}
