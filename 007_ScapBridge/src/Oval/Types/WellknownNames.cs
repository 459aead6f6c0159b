/*
 * Constant names that probes use when building OVAL objects, states and items, so each name is
 * spelled the same everywhere. ObjectName and ObjectItemName pair up by position: a file_object
 * gives a file_item, a family_object gives a family_item and a variable_object gives a
 * variable_item.
 */
namespace Scap.Bridge.Oval.Types
{
    /// <summary>
    /// OVAL entity names shared by several probes.
    /// </summary>
    public static class WellknownEntityName
    {
        /// <summary>
        /// In a file object, filepath names the whole path, while path and filename name the folder
        /// and the file separately.
        /// </summary>
        public const string FilePath = "filepath";
        public const string Path = "path";
        public const string FileName = "filename";
        public const string Owner = "owner";
        public const string Size = "size";
        public const string ATime = "a_time";
        public const string CTime = "c_time";
        public const string MTime = "m_time";
        public const string MsChecksum = "ms_checksum";
        public const string Version = "version";
        public const string Type = "type";
        public const string Development_Class = "development_class";
        public const string Company = "company";
        public const string Internal_Name = "internal_name";
        public const string Language = "language";
        public const string Original_Filename = "original_filename";
        public const string Product_Name = "product_name";
        public const string Product_Version = "product_version";
        public const string Windows_View = "windows_view";
        /// <summary>
        /// Not a value entity, but the attribute through which an entity takes its values from an
        /// OVAL variable.
        /// </summary>
        public const string VarRef = "var_ref";
        public const string Value = "value";
    }

    /// <summary>
    /// Local names of OVAL objects.
    /// </summary>
    public static class ObjectName
    {
        public const string OValFileObject = "file_object";
        public const string OValFamilyObject = "family_object";
        public const string OValVariableObject = "variable_object";
    }

    /// <summary>
    /// Local names of the items the objects of <see cref="ObjectName"/> give.
    /// </summary>
    public static class ObjectItemName
    {
        public const string OValFileItem = "file_item";
        public const string OValFamilyItem = "family_item";
        public const string OValVariableItem = "variable_item";
    }
}
