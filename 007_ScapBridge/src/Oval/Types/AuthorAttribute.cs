/*
 * Lets a class carry a required author and an optional quality grade; with Inherited = true, a
 * subclass without its own attribute is reported with its base class's values.
 */
using System;

namespace Scap.Bridge.Oval.Types
{
    /// <summary>
    /// Names the author of a probe and the quality the author gives it; ProberProvider.GetStatistics
    /// lists both.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class AuthorAttribute : Attribute
    {
        public AuthorAttribute(Authors author)
        {
            Author = author;
        }

        public Authors Author { get; }

        /// <summary>
        /// Set as a named argument in the attribute syntax; when left out it is A, the member with
        /// value zero.
        /// </summary>
        public CodeQualityMetric CodeQuality { get; set; }
    }

    public enum Authors
    {
        Belvitor, CyteDor, DalberoMarat, DalnoRel, Dalvibex, Evvebex, EvvitroMimerio, GalririxQuasania, IslamSolvivex, KPM,
        LanvaTia, PridaRel, Rallavio, SoldeLix, TelrimexW, TelviTix, ZLanderelZallato, ZalveRex, ZenvoTia
    }

    /// <summary>
    /// Numeric values follow declaration order, so comparing them orders grades alphabetically, not
    /// by any rank.
    /// </summary>
    public enum CodeQualityMetric
    {
        A, Alpha, Contribute, Excellent, Finished, FullyDocumented, GOLD_LEVEL, Good, QualityAssured, ReadyToProduction,
        SILVER_LEVEL, Stable, TotalControl, Ugly
    }
}
