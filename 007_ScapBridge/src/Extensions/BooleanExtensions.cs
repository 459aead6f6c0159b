namespace Scap.Bridge.Extensions
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// The OVAL spelling of a boolean: "true" or "false".
        /// </summary>
        public static string ToOvalString(this bool value)
        {
            return value ? "true" : "false";
        }
    }
}
