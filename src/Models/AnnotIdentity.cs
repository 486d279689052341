/*
 * Value-type key that identifies an annotation by its page index and its index on that page.
 * Equality and hashing both go through a two-int tuple, so two identities match only when both
 * numbers match, and the struct can key dictionaries or sets.
 */
using iTextSharp.text.pdf;
using System;

namespace PDFConverter.Models
{
    /// <summary>
    /// 批注标识（页码 + 批注索引）
    /// </summary>
    internal struct AnnotIdentity : IEquatable<AnnotIdentity>
    {
        public AnnotIdentity(int pageIndex, int annotIndex)
        {
            PageIndex = pageIndex;
            AnnotIndex = annotIndex;
        }

        /// <summary>
        /// 页码标记
        /// </summary>
        public int PageIndex { get; }

        /// <summary>
        /// 批注标记索引
        /// </summary>
        public int AnnotIndex { get; }

        /// <summary>
        /// Boxed comparisons return false for any other type, null included.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AnnotIdentity other)
            {
                return Equals(other);
            }
            return false;
        }

        public bool Equals(AnnotIdentity other)
        {
            return (PageIndex, AnnotIndex).Equals((other.PageIndex, other.AnnotIndex));
        }

        public override int GetHashCode()
        {
            return (PageIndex, AnnotIndex).GetHashCode();
        }
    }
}
