/*
 * Replaces an int-list property with ids parsed from a string, together with a version number.
 */
using System;
using Common.ODX;
using Common.Helper;
using Common.Generic;
using Common.World;
using Common.Unit;
using Common.RealTime;

namespace Common.CommandProtocol {
	////////
	public class TCommandSetPropertyIntList: TCommandAtomicOnUnit {
		////////
		[Common.ODX.ODX] public int PropertyIndice;
		[Common.ODX.ODX] public int Version;
		[Common.ODX.ODX] public string IntListAsString;

    	////////
		public TCommandSetPropertyIntList(): base() {
		}
		
		////////
		public override void ExecuteAtomic(IContextGetter contextGetter) {
			TUnit unit = GetUnit_IFP(contextGetter);
			if (unit != null) {
				// The string is parsed by THelperIntList.ConvertToIntList before the property is
				// looked up.
				TList<int> intList = THelperIntList.ConvertToIntList(IntListAsString);
				TPropertyIntList propertyIntList = unit.PropertyList[PropertyIndice] as TPropertyIntList;
				// SetIntList receives both the list and Version. How the version is used is
				// decided by the property.
				propertyIntList.SetIntList(intList, Version);
			}
		}
	}
}
