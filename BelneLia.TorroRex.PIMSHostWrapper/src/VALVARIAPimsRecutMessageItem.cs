/*
 * Represents one pending recut message and turns it into a PSC Message. It holds crude, cut and
 * property tags, a message type, a reference number and a severity. The type picks a localized
 * format template from a lazily built dictionary, and it also decides which tags fill that
 * template's placeholders and in what order.
 */
namespace BelneLia.TorroRex.PIMSHostWrapper
{
    using System.Collections.Generic;
    using BelneLia.TorroRex.Localization;
    using PSCMessageContract;
    using static BelneLia.TorroRex.PIMSHostWrapper.VALVARIAPimsRecutMessageType;

    internal class VALVARIAPimsRecutMessageItem
    {
        public string CrudeTag { get; set; }
        public string CutTag { get; set; }
        public string PropTag { get; set; }
        public VALVARIAPimsRecutMessageType Type { get; set; }
        public int MsgRef { get; set; }
        public Severity Severity { get; set; }

        /// <summary>
        /// Built on the first read of TypeMessagePair, then reused by every later GenerateMessage
        /// call on this instance.
        /// </summary>
        private Dictionary<VALVARIAPimsRecutMessageType, string> _typeMessagePair;

        /// <summary>
        /// Gets the type message pair.
        /// </summary>
        /// <value>
        /// The type message pair.
        /// </value>
        public Dictionary<VALVARIAPimsRecutMessageType, string> TypeMessagePair
        {
            get
            {
                if (_typeMessagePair == null)
                {
                    _typeMessagePair = new Dictionary<VALVARIAPimsRecutMessageType, string>();

                    // Only six message types are registered here. Any other Type value has no
                    // template.
                    _typeMessagePair.Add(PropDescriptionUpdated, VALVARIABasicScreensResource.MessageUpdateFirstPropertyDescription);
                    _typeMessagePair.Add(PropValueNotUpdated, VALVARIABasicScreensResource.MessageValueNotEvaluated);
                    _typeMessagePair.Add(CrudeAdded, VALVARIABasicScreensResource.TextMessage_NewCrudeAdded);
                    _typeMessagePair.Add(CrudeRemoved, VALVARIABasicScreensResource.TextMessage_CrudeSuppressed);
                    _typeMessagePair.Add(CutPropertyAdded, VALVARIABasicScreensResource.TextMessage_RowAdded);
                    _typeMessagePair.Add(CutPropertyRemoved, VALVARIABasicScreensResource.TextMessage_RowSuppressed);
                }

                return _typeMessagePair;
            }
        }

        /// <summary>
        /// Generates the message.
        /// </summary>
        /// <returns></returns>
        public Message GenerateMessage()
        {
            var message = new Message();

            // For a type with no template, the new Message is returned without text, MsgRef or
            // severity set.
            if (!TypeMessagePair.ContainsKey(Type))
                return message;

            var styledStringTemplates = TypeMessagePair[Type];

            var actualText = string.Empty;

            // The argument order depends on the type. Property-value types pass crude, cut and
            // property into {0}, {1} and {2}. Crude types pass only the crude tag. Cut-property
            // types pass the property tag first, then the cut tag.
            switch (Type)
            {
                case PropDescriptionUpdated:
                    actualText = string.Format(styledStringTemplates, CrudeTag, CutTag, PropTag);
                    break;
                case PropValueNotUpdated:
                    actualText = string.Format(styledStringTemplates, CrudeTag, CutTag, PropTag);
                    break;
                case CrudeAdded:
                    actualText = string.Format(styledStringTemplates, CrudeTag);
                    break;
                case CrudeRemoved:
                    actualText = string.Format(styledStringTemplates, CrudeTag);
                    break;
                case CutPropertyAdded:
                    // For example, with a template such as "{0} added to {1}", PropTag "P1" and
                    // CutTag "C1" give "P1 added to C1".
                    actualText = string.Format(styledStringTemplates, PropTag, CutTag);
                    break;
                case CutPropertyRemoved:
                    actualText = string.Format(styledStringTemplates, PropTag, CutTag);
                    break;
            }

            // These fields are set only for registered types, after the text has been formatted.
            message.MessageText = actualText;
            message.MsgRef = MsgRef;
            message.SeverityEnum = Severity;

            return message;
        }
    }
}
