/*
 * Plain static-data row linking an event number and stage number to its text fields.
 */
using System;

namespace StaticData
{
    public class iBossEvent
    {
        public int Index;
        public int EventNo;
        public int StageNo;
        public string Msg;
        public string BtnL;
        public string BtnR;
        public string Key;
        public string Portrait;
    }
}
