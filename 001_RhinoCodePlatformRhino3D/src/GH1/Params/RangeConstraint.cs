/*
 * Range check for constraint subclasses, holding two bounds set at construction.
 */
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
    public abstract class RangeConstraint<TType, TValue> : ParamConstraint<TType, TValue>
        where TValue : System.IComparable<TValue>
    {
        protected TValue m_start;
        protected TValue m_end;

        public RangeConstraint(TValue start, TValue end)
        {
            m_start = start;
            m_end = end;
        }

        /// <summary>
        /// Both bounds are inclusive: with start 1 and end 5, values 1 and 5 pass while 0 and 6
        /// fail, and if start exceeds end nothing passes.
        /// </summary>
        protected bool Satisfies(TValue value) =>
            value.CompareTo(m_start) >= 0 &&
            value.CompareTo(m_end) <= 0;
    }
}
