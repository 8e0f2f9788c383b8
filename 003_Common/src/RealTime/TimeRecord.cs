/*
 * A value that pairs a tick time and a step label with a red, green and blue byte each.
 */
using System;
using Common.Generic;
using Common.Base;
using Common.World;

namespace Common.RealTime
{
    #region TimeRecord

    public struct TimeRecord
    {
        #region TimeRecord

        public TimeRecord(TTickTime time, string step, Byte r, Byte g, Byte b)
        {
            Time = time;
            Step = step;
            R = r;
            G = g;
            B = b;
        }

        #endregion

        public TTickTime Time;
        public string Step;
        public Byte R;
        public Byte G;
        public Byte B;
    }

    #endregion
}
