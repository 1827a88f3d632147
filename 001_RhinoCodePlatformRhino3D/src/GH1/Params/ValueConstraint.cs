/*
 * Membership check for constraint subclasses against a list of allowed values copied at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
    public abstract class ValueConstraint<TType, TValue> : ParamConstraint<TType, TValue>
        where TValue : System.IEquatable<TValue>
    {
        protected List<TValue> m_values;

        public ValueConstraint(IEnumerable<TValue> values)
        {
            m_values = new List<TValue>(values);
        }

        /// <summary>
        /// Passes when any stored value equals the input, so an empty list rejects every value.
        /// </summary>
        protected bool Satisfies(TValue value) => m_values.Any(v => v.Equals(value));
    }
}
