/*
 * Mutable three-float vector, compared component by component within an absolute tolerance.
 */
using System;

namespace Talrerio.Platform.Devices.Features
{

    public struct EaxVector
    {
        /// <summary>
        /// The tolerance is absolute, not relative. At magnitude 1, neighbouring floats are about
        /// 1.19e-7 apart, so there only identical components compare equal.
        /// </summary>
        private const float CompareTolerance = 0.00000001f;

        public float X;

        public float Y;

        public float Z;


        /// <summary>
        /// X = Y = Z = 0
        /// </summary>
        public static EaxVector Default { get; } = new EaxVector(0f, 0f, 0f);

        public EaxVector(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only a boxed EaxVector can be equal. NaN in any component makes a vector unequal
            // even to itself, since its comparison with the tolerance is false.
            if (obj.GetType() != typeof (EaxVector))
            {
                return false;
            }

            EaxVector other = (EaxVector) obj;

            return (Math.Abs(this.X - other.X) < CompareTolerance) && (Math.Abs(this.Y - other.Y) < CompareTolerance)
                   && (Math.Abs(this.Z - other.Z) < CompareTolerance);
        }

        public override int GetHashCode()
        {
            return this.X.GetHashCode()*31 + this.Y.GetHashCode()*7 + this.Z.GetHashCode();
        }

        public override string ToString()
        {
            return $"X = {this.X}, Y = {this.Y}, Z = {this.Z}";
        }
    }
}
