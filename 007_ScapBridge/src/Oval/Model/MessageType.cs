namespace Scap.Bridge.Oval.Model
{
    /// <summary>
    /// An OVAL message: a level and a text.
    /// </summary>
    public class MessageType
    {
        public MessageLevelEnumeration Level { get; set; } = MessageLevelEnumeration.Info;

        public string Value { get; set; }
    }
}
