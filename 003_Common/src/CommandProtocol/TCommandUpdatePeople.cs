/*
 * Updates a people's color, player flag, team and login through the world. An unknown PeopleId is
 * ignored.
 */
using System;
using Common.ODX;
using Common.CommandBase;
using Common.World;
using Common.Unit;

namespace Common.CommandProtocol {
////////
    public class TCommandUpdatePeople: TCommandAtomic {
        ////////
        [Common.ODX.ODX] public int PeopleId;
        [Common.ODX.ODX] public int ColorR;
        [Common.ODX.ODX] public int ColorG;
        [Common.ODX.ODX] public int ColorB;
        [Common.ODX.ODX] public bool IsPlayer;
        [Common.ODX.ODX] public int Team;
        [Common.ODX.ODX] public string Login;
        
    	////////
		public TCommandUpdatePeople(): base() {
		}

        ////////
        public override void ExecuteAtomic(IContextGetter contextGetter) {
            TPeople people = contextGetter.World.GetPeopleFromId(PeopleId);
            if (people != null) {
                // Convert.ToByte throws OverflowException for any channel outside 0..255. For
                // example, ColorR 256 throws before UpdatePeople is called.
                contextGetter.World.UpdatePeople(people, System.Convert.ToByte(ColorR), System.Convert.ToByte(ColorG), System.Convert.ToByte(ColorB), IsPlayer, Team, Login);
            }
        }
    }
}
