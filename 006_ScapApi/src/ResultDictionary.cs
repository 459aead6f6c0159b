/*
 * Maps each OVAL definition id to its evaluation result.
 */
using System.Collections.Generic;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;

namespace Scap.Api
{
    public class ResultDictionary : Dictionary<string, ResultEnumeration>
    {
        public ResultDictionary() : base() { }
    }
}
