/*
 * Creates a people entry in the world from an id, an RGB colour and a player flag. Master and
 * non-master worlds make the same CreateNewPeople call, so the two branches behave identically.
 */
using System;
using Common.CommandBase;
using Common.ODX;
using Common.Unit;
using Common.World;

namespace Common.CommandProtocol
{
    public class TCommandCreatePeople : TCommandAtomic
    {
        [ODX]
        public int PeopleId;
        /// <summary>
        /// Channels are ints in the message but are narrowed with Convert.ToByte, which throws
        /// OverflowException outside 0–255. So 255 is accepted and 256 fails.
        /// </summary>
        [ODX]
        public int ColorR, ColorG, ColorB;
        [ODX]
        public bool IsPlayer;

        public TCommandCreatePeople()
            : base()
        {
        }

        public override void ExecuteAtomic(IContextGetter contextGetter)
        {
            if (contextGetter.World.IsMaster)
            {
                contextGetter.World.CreateNewPeople(PeopleId, 
                                                    System.Convert.ToByte(ColorR),
                                                    System.Convert.ToByte(ColorG),
                                                    System.Convert.ToByte(ColorB),
                                                    IsPlayer);
            }
            else
            {
                contextGetter.World.CreateNewPeople(PeopleId,
                                                    System.Convert.ToByte(ColorR),
                                                    System.Convert.ToByte(ColorG),
                                                    System.Convert.ToByte(ColorB),
                                                    IsPlayer);
            }
        }
    }
}
