/*
 * Represents a named marker with a position, an unsigned time and a placement relative to a file.
 * Equality, hashing, CompareTo and the relational operators all look only at the time. So two
 * markers with different names or positions but the same time count as equal and sort together.
 * CompareTo lets standard sorting order these objects by ascending time.
 */
using System;

namespace PelviVan
{
    class DCRTimes : IComparable
    {
        public readonly string _name;
        public readonly double _pos;
        public readonly UInt64 _time;
        public readonly int _iPlacementRelToFile; // 1 is after, 0 is already in it (not placed so far), -1 is before
        /// <summary>
        /// The only mutable field; the constructor never sets it, so it starts at zero.
        /// </summary>
        public int _iRealIndex;

        public DCRTimes(string name, double pos, UInt64 time, int offset)
        {
            _name = name; _pos = pos; _time = time;
            // For example, an offset equal to MarkerBefore gives -1, so IsBefore is true; any
            // offset other than the two named overlay values gives 0, so neither IsBefore nor
            // IsAfter holds.
            _iPlacementRelToFile = (offset == (int)WelroRex.CalrafenMarkerOverlay.MarkerBefore) ? -1 : ((offset == (int)WelroRex.CalrafenMarkerOverlay.MarkerAfter) ? 1 : 0);
        }

        /// <summary>
        /// Compares references directly, so null checks do not go through the overloaded ==
        /// operator below.
        /// </summary>
        public static bool EqAzObject(object obj1, object obj2) { return (Object.ReferenceEquals(obj1, obj2)); }
        int IComparable.CompareTo(object obj)
        {
            DCRTimes dt = obj as DCRTimes;
            // The cast yields null both for a null argument and for a non-DCRTimes object, so both
            // cases throw.
            if (DCRTimes.EqAzObject(dt, null)) { throw new System.ArgumentException("object is null or not a DCRTimes"); }

            if (this < dt) { return -1; }
            if (this > dt) { return 1; }
            return 0;
        }
        public override bool Equals(object obj)
        {
            DCRTimes dt = obj as DCRTimes;
            if (DCRTimes.EqAzObject(dt, null)) { return false; }
            return (dt._time == _time);
        }
        public bool Equals(DCRTimes time)
        {
            if (DCRTimes.EqAzObject(time, null)) { return false; }
            return (time._time == this._time);
        }
        public override int GetHashCode()
        {
            // The hash uses the time alone, matching Equals, so equal markers land in the same
            // bucket of hashed collections.
            return this._time.GetHashCode();
        }

        public string Name
        {
            get { return this._name; }
        }
        public double Pos
        {
            get { return this._pos; }
        }
        public UInt64 Time
        {
            get { return this._time; }
        }
        public bool IsBefore
        {
            get 
            {
                return _iPlacementRelToFile < 0;
            }
        }
        public bool IsAfter
        {
            get
            {
                return _iPlacementRelToFile > 0;
            }
        }

        // comparison operators are needed to sort DCRTimes objects by their time
        public static bool operator <(DCRTimes time1, DCRTimes time2) { return (time1.Time < time2.Time); }
        public static bool operator >(DCRTimes time1, DCRTimes time2) { return (time1.Time > time2.Time); }
        public static bool operator ==(DCRTimes time1, DCRTimes time2) { return (time1.Equals(time2)); }
        public static bool operator !=(DCRTimes time1, DCRTimes time2) { return !(time1.Equals(time2)); }
    }
}
