/*
 * Equality comparer for RenderStyle keys that uses the type's own == and GetHashCode, exposed as
 * one shared instance created on first use.
 */
using System.Collections.Generic;

namespace MiGMadness
{
    public class RenderStyleEqualityComparer : IEqualityComparer<RenderStyle>
    {
        private static RenderStyleEqualityComparer _instance;

        public static RenderStyleEqualityComparer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RenderStyleEqualityComparer();
                }
                
                return _instance;
            }
        }

        public bool Equals(RenderStyle value1, RenderStyle value2)
        {
            return value1 == value2;
        }

        /// <summary>
        /// Equals uses == and this uses GetHashCode, so the two must agree: values equal under ==
        /// need equal hash codes for lookups to work.
        /// </summary>
        public int GetHashCode(RenderStyle obj)
        {
            return obj.GetHashCode();
        }
    }
}
