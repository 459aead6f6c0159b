/*
 * Defines the OVAL enumerations that the definitions model, the system-characteristics model and
 * the results model share. The reader turns attribute text and element names into these values,
 * and the writer turns them back into tokens. Alias members compile to the same number as the
 * member they name, so a value read through any spelling compares equal to its primary member. The
 * zero value of each enum is its first member. The model classes set their own defaults wherever
 * that zero value is not the OVAL default.
 */
using System.ComponentModel;

namespace Scap.Bridge.Oval.Model
{
    // One enum per OVAL enumeration. [Description] carries the OVAL token of the primary member; the
    // other spellings the sources use are aliases of it. XML is written through GetNameOrDescription().

    public enum ResultEnumeration
    {
        /// <summary>
        /// True is the zero value, so a ResultEnumeration field without an initializer reads as
        /// true; the model classes that hold a result start it at NotEvaluated instead.
        /// </summary>
        [Description("true")] True,
        [Description("false")] False,
        [Description("unknown")] Unknown,
        [Description("error")] Error,
        /// <summary>
        /// CriteriaType.Combine leaves not applicable out of every count, and gives not evaluated
        /// only after error and unknown have been ruled out.
        /// </summary>
        [Description("not evaluated")] NotEvaluated,
        [Description("not applicable")] NotApplicable
    }

    /// <summary>
    /// Error is the zero value, which is why CollectedObjectType starts its flag at Complete; an
    /// alias such as doesnotexist has the same value as DoesNotExist.
    /// </summary>
    public enum FlagEnumeration
    {
        [Description("error")] Error,
        [Description("complete")] Complete,
        [Description("incomplete")] Incomplete,
        [Description("does not exist")] DoesNotExist,
        [Description("not collected")] NotCollected,
        [Description("not applicable")] NotApplicable,
        error = Error, complete = Complete, incomplete = Incomplete, doesnotexist = DoesNotExist,
        notcollected = NotCollected, notapplicable = NotApplicable
    }

    public enum OperatorEnumeration
    {
        /// <summary>
        /// Combine handles AND, ONE and OR by name and treats any other value as XOR, which gives
        /// true on an odd count: three trues and nothing else give true, two give false.
        /// </summary>
        [Description("AND")] AND,
        [Description("ONE")] ONE,
        [Description("OR")] OR,
        [Description("XOR")] XOR,
        And = AND, Or = OR
    }

    public enum CheckEnumeration
    {
        [Description("all")] All,
        [Description("at least one")] At_Least_One,
        [Description("none exist")] None_Exist,
        [Description("none satisfy")] None_Satisfy,
        [Description("only one")] Only_One
    }

    public enum ExistenceEnumeration
    {
        /// <summary>
        /// Unlike the other enums, these tokens use underscores. All_Exist is the zero value, so a
        /// TestResultType reads all_exist until it is set, whereas TestType and entities start at
        /// at_least_one_exists.
        /// </summary>
        [Description("all_exist")] All_Exist,
        [Description("any_exist")] Any_Exist,
        [Description("at_least_one_exists")] At_Least_One_Exists,
        [Description("none_exist")] None_Exist,
        [Description("only_one_exists")] Only_One_Exists
    }

    public enum OperationEnumeration
    {
        /// <summary>The operation attribute is absent; readers treat it as equals.</summary>
        Undefined = -1,
        [Description("equals")] Equals,
        [Description("not equal")] NotEqual,
        [Description("case insensitive equals")] CaseInsensitiveEquals,
        [Description("case insensitive not equal")] CaseInsensitiveNotEqual,
        [Description("greater than")] GreaterThan,
        [Description("less than")] LessThan,
        [Description("greater than or equal")] GreaterThanOrEqual,
        [Description("less than or equal")] LessThanOrEqual,
        [Description("bitwise and")] BitwiseAnd,
        [Description("bitwise or")] BitwiseOr,
        [Description("pattern match")] PatternMatch,
        [Description("subset of")] SubsetOf,
        [Description("superset of")] SupersetOf,
        NotSet = Undefined, @equals = Equals, EQUALS = Equals, CASE_INSENSITIVE_EQUALS = CaseInsensitiveEquals,
        PATTERN_MATCH = PatternMatch, pattern_match = PatternMatch
    }

    public enum DatatypeEnumeration
    {
        [Description("string")] String,
        [Description("binary")] Binary,
        [Description("boolean")] Boolean,
        [Description("evr_string")] Evr_String,
        [Description("debian_evr_string")] Debian_Evr_String,
        [Description("fileset_revision")] Fileset_Revision,
        [Description("float")] Float,
        [Description("int")] Int,
        [Description("ios_version")] Ios_Version,
        [Description("ipv4_address")] Ipv4_Address,
        [Description("ipv6_address")] Ipv6_Address,
        [Description("version")] Version,
        [Description("record")] Record,
        /// <summary>
        /// Aliases fold several spellings into one member: int_type, int64, Integer and integer are
        /// all Int, and recordold is Record.
        /// </summary>
        @string = String, string_type = String, binary = Binary, @boolean = Boolean, int_type = Int, int64 = Int,
        Integer = Int, integer = Int, ipv4_address = Ipv4_Address, ipv6_address = Ipv6_Address, version = Version,
        recordold = Record
    }

    public enum SetOperatorEnumeration
    {
        /// <summary>
        /// COMPLEMENT is the zero value, but SetType and ReadSet both default to UNION.
        /// </summary>
        [Description("COMPLEMENT")] COMPLEMENT,
        [Description("INTERSECTION")] INTERSECTION,
        [Description("UNION")] UNION
    }

    public enum MessageLevelEnumeration
    {
        /// <summary>
        /// Debug is the zero value; MessageType starts at Info.
        /// </summary>
        [Description("debug")] Debug,
        [Description("error")] Error,
        [Description("fatal")] Fatal,
        [Description("info")] Info,
        [Description("warning")] Warning,
        error = Error, info = Info, warning = Warning
    }

    public enum VariableTypeEnumeration
    {
        /// <summary>
        /// These descriptions are the variable element names: ReadVariable parses the element's
        /// local name through them, so constant_variable gives Constant.
        /// </summary>
        [Description("constant_variable")] Constant,
        [Description("external_variable")] External,
        [Description("local_variable")] Local,
        constant = Constant, external = External, local = Local
    }

    public enum ComponentGroupEnumeration
    {
        /// <summary>
        /// ReadComponent matches these same names directly. Function has no token because a
        /// function element carries its own name, which is parsed into FunctionGroupEnumeration.
        /// </summary>
        [Description("literal_component")] Literal,
        [Description("object_component")] Object,
        [Description("variable_component")] Variable,
        Function
    }

    public enum FunctionGroupEnumeration
    {
        /// <summary>
        /// Each description is a function element name, which ReadComponent parses to pick the
        /// member.
        /// </summary>
        [Description("arithmetic")] Arithmetic,
        [Description("begin")] Begin,
        [Description("concat")] Concat,
        [Description("count")] Count,
        [Description("end")] End,
        [Description("escape_regex")] EscapeRegex,
        [Description("split")] Split,
        [Description("substring")] Substring,
        [Description("time_difference")] TimeDifference,
        [Description("unique")] Unique,
        [Description("regex_capture")] RegexCapture,
        [Description("glob_to_regex")] GlobToRegex
    }

    public enum ArithmeticEnumeration
    {
        /// <summary>
        /// A function without arithmetic_operation is read as Add.
        /// </summary>
        [Description("add")] Add,
        [Description("multiply")] Multiply
    }

    public enum FamilyEnumeration
    {
        [Description("windows")] Windows,
        [Description("unix")] Unix,
        [Description("macos")] Macos,
        [Description("undefined")] Undefined
    }
}
