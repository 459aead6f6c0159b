using Scap.Bridge.Oval.Model;
using System.Collections.Generic;

namespace Scap.Logic.VarProcessor
{
    /// <summary>
    /// A simple container class for all information regarding a specific
    /// Variable.  Includes the finalized value and any messages (only
    /// encountered during an error state).
    /// </summary>
    public class VariableInfo
    {
        /// <summary>
        /// Gets the new values.
        /// </summary>
        /// <value>The values.</value>
        public List<string> Values { get; }

        /// <summary>
        /// Gets the flag.
        /// </summary>
        /// <value>The flag.</value>
        public FlagEnumeration Flag { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public MessageType Message { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableInfo"/> class.
        /// </summary>
        /// <param name="values">New values.</param>
        /// <param name="status">Status.</param>
        public VariableInfo(List<string> values, FlagEnumeration status)
        {
            Values = values;
            Flag = status;
            // Successful evaluations carry no message.
            Message = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableInfo"/> class.
        /// </summary>
        /// <param name="values">New values.</param>
        /// <param name="status">Status.</param>
        /// <param name="message">Message.</param>
        public VariableInfo(List<string> values, FlagEnumeration status, MessageType message)
        {
            Message = message;
            Values = values;
            Flag = status;
        }

        /// <summary>
        /// Creates an error variable info.
        /// </summary>
        /// <returns>The error variable info.</returns>
        /// <param name="errMessage">Error message.</param>
        public static VariableInfo CreateErrorVariableInfo(string errMessage)
        {
            // Errors carry an error-level message with the given text.
            var msg = new MessageType
            {
                Level = MessageLevelEnumeration.Error,
                Value = errMessage
            };
            // An error result always has an empty value list and the Error flag.
            return new VariableInfo(new List<string>(), FlagEnumeration.Error, msg);
        }

        /// <summary>
        /// Gets the complete variable info.
        /// </summary>
        /// <returns>The complete variable info.</returns>
        /// <param name="values">Values.</param>
        /// <param name="message">Message.</param>
        /// <param name="messageLevel">Message level.</param>
        public static VariableInfo GetCompleteVariableInfo(List<string> values, string message = null,
                                                           MessageLevelEnumeration messageLevel = MessageLevelEnumeration.Debug)
        {
            // A null or empty message yields no message object rather than an empty one; the level
            // defaults to Debug.
            var msg = string.IsNullOrEmpty(message)
                      ? null
                      : new MessageType { Level = messageLevel, Value = message };
            // Values are stored as passed, so later changes to the caller's list show through.
            return new VariableInfo(values, FlagEnumeration.Complete, msg);
        }
    }
}
