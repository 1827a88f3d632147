/*
 * Base for serializable parameter constraints that subclasses complete with a typed check plus
 * reading and writing.
 */
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
    public abstract class ParamConstraint<TType, TValue> : IParamConstraint, ISerializable
    {
        protected ParamConstraint()
        {
        }

        bool IParamConstraint.Satisfies(object goo)
        {
            // Values not of TType, including null, fail here without reaching the subclass check.
            if (goo is TType t)
                return Satisfies(t);
            return false;
        }

        public abstract bool Satisfies(TType goo);

        public abstract void Read(IReader reader);

        public abstract void Write(IWriter writer);
    }
}
