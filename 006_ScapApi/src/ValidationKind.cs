using System;

namespace Scap.Api
{
    [Flags]
    public enum ValidationKind
    {
        /// <summary>
        /// Combines the three flags, 0x07. None is 0, so HasFlag(None) is always true.
        /// </summary>
        All = Schema | Schematron | VerifyLinks,
        None = 0x00,
        Schema = 0x01,
        Schematron = 0x02,
        VerifyLinks = 0x04,
        /// <summary>
        /// Only the transformation of the XML into the model (OvalDocument.Load) checks the document,
        /// as in the reader overloads: no XSD, Schematron or link pass. The agent loads strips so.
        /// </summary>
        Transform = 0x08
    }
}
